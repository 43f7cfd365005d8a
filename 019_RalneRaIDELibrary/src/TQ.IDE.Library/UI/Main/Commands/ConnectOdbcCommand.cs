/*
 * Adds a ribbon command that creates an ODBC script in a project module. The script is returned
 * only after the user confirms its configuration dialog for connection settings and data context.
 * ConnectCommandBase runs the shared creation flow.
 */
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Model;
using Torbenex.Client;
using System;
using System.Drawing;
using RalneRa.Apps.Contract;
using RalneRa.UI.Main.Commands.ConnectCommands;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands
{
	public class ConnectOdbcCommand : ConnectCommandBase
	{
		/// <summary>
		/// Used only to open the configuration dialog for the newly created script.
		/// </summary>
		private readonly WindowService windowService;

		public override Uri ImageUri => ResourcesHelperIDE.RibbonOdbcUri;

		public override Bitmap Icon => global::RalneRa.IDE.Library.Resources.Icons.Ribbon_ODBC_32;
		public override string ScreenTip { get { return "New ODBC script"; } }
		public override string SuperTip { get { return "Creates a new interactive ODBC script and lets you customize the connection settings and data context of the script."; } }
		public override string Text { get { return "ODBC"; } }

		public ConnectOdbcCommand(Workspace2 workspace, ProjectsSource projectsSource, WindowService windowService, LicenseManager licenseManager, IDialogService dialogService)
			: base(workspace, projectsSource, licenseManager, dialogService)
		{
			this.windowService = windowService;
		}

		/// <summary>
		/// The script is created before the dialog opens. A false result from ConfigureScriptDialog
		/// makes this method return null instead of the script.
		/// </summary>
		protected override InteractiveScript CreateScript(ProjectWithScripting module)
		{
			var script = module.NewOdbcScript();
			if (windowService.ConfigureScriptDialog(script))
			{
				return script;
			}
			return null;
		}
	}
}
