/*
 * Adds a ribbon command that creates a Snowflake SQL script in a project module. The script is
 * handed back only after the user confirms the configuration dialog for its connection settings
 * and data context. The rest of the creation flow belongs to ConnectCommandBase, which receives
 * the workspace, project source, license manager and dialog service passed through the
 * constructor.
 */
using RalneRa.Model;
using RalneRa.Services;
using RalneRa.ProjectSystem;
using Torbenex.Client;
using System;
using System.Drawing;
using RalneRa.Apps.Contract;
using RalneRa.UI.Main.Commands.ConnectCommands;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands
{
	public class ConnectSnowflakeCommand : ConnectCommandBase
	{
		/// <summary>
		/// Used only by CreateScript to open the configuration dialog for the new script.
		/// </summary>
		private readonly WindowService windowService;

		public override Uri ImageUri => ResourcesHelperIDE.SnowflakeScriptIconUri;

		public override Bitmap Icon => global::RalneRa.IDE.Library.Resources.Icons.Ribbon_Snowflake_32;
		public override string Text { get { return "Snowflake"; } }
		public override string ScreenTip { get { return "New Snowflake script"; } }
		public override string SuperTip { get { return "Creates a new interactive Sscript and lets you customize the connection settings and data context of the script."; } }

		public ConnectSnowflakeCommand(Workspace2 workspace, ProjectsSource projectsSource, WindowService windowService, LicenseManager licenseManager, IDialogService dialogService)
			: base(workspace, projectsSource, licenseManager, dialogService)
		{
			this.windowService = windowService;
		}

		/// <summary>
		/// Creates the script first, then opens the dialog on it. If ConfigureScriptDialog returns
		/// false, the method returns null rather than the script that was already created.
		/// </summary>
		protected override InteractiveScript CreateScript(ProjectWithScripting module)
		{
			var script = module.NewSnowlakeSqlScript();
			if (windowService.ConfigureScriptDialog(script))
			{
				return script;
			}
			return null;
		}
	}
}
