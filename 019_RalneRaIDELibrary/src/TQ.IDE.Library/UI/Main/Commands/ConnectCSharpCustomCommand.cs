/*
 * Adds a ribbon command that creates the same C# script type as ConnectCSharpCommand. It keeps the
 * script only if the user confirms the configuration dialog, where the data context can be
 * customized. The shared creation flow lives in ConnectCommandBase.
 */
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using Torbenex.Client;
using System;
using System.Drawing;
using RalneRa.Apps.Contract;
using RalneRa.UI.Main.Commands.ConnectCommands;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands
{
	public class ConnectCSharpCustomCommand : ConnectCommandBase
	{
		/// <summary>
		/// Needed only for the configuration dialog shown in CreateScript.
		/// </summary>
		private readonly WindowService windowService;

		public override Uri ImageUri => ResourcesHelperIDE.RibbonCSharpUri;

		public override Bitmap Icon => global::RalneRa.IDE.Library.Resources.Icons.Ribbon_CSharp_32;
		public override string ScreenTip { get { return "New C# custom script"; } }
		public override string SuperTip { get { return "Creates a new interactive C# script and lets you customize the data context of the script."; } }
		public override string Text { get { return "C# (custom)"; } }

		public ConnectCSharpCustomCommand(Workspace2 workspace, ProjectsSource projectsSource, WindowService windowService, LicenseManager licenseManager, IDialogService dialogService)
			: base(workspace, projectsSource, licenseManager, dialogService)
		{
			this.windowService = windowService;
		}

		/// <summary>
		/// Gated by ConfigureScriptDialog. A true result returns the new C# script; a false result
		/// returns null, even though the script has already been created on the module.
		/// </summary>
		protected override InteractiveScript CreateScript(ProjectWithScripting module)
		{
			var script = module.NewCSScript();
			if (windowService.ConfigureScriptDialog(script))
			{
				return script;
			}
			return null;
		}
	}
}
