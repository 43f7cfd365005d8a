/*
 * Offers a ribbon command that creates a SQLite script and lets the user adjust its connection
 * settings and data context in a dialog before the script is returned. It differs from the plain
 * SQLite command only by this dialog step, which is why it keeps the window service.
 */
using System;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.UI.Main.Commands.ConnectCommands;
using Torbenex.Client;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library;
using RalneRa.Model;

namespace RalneRa.UI.Main.Commands
{
	public class ConnectSQLiteCustomCommand : ConnectCommandBase
	{
		private readonly WindowService windowService;

		public override Uri ImageUri => ResourcesHelperIDE.RibbonSqlUri;
		public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Sql_32;
		public override string Text => "SQLite (custom)";
		public override string ScreenTip => "New SQLite custom script";
		public override string SuperTip => "Creates a new interactive SQLite script and lets you customize the connection settings and data context of the script.";

		public ConnectSQLiteCustomCommand(Workspace2 workspace, ProjectsSource projectsSource, WindowService windowService, LicenseManager licenseManager, IDialogService dialogService) : 
			base(workspace, projectsSource, licenseManager, dialogService)
		{
			this.windowService = windowService;
		}

		protected override InteractiveScript CreateScript(ProjectWithScripting module)
		{
			var script = module.NewSQLiteScript();

			var isOk = windowService.ConfigureScriptDialog(script);
			// A confirmed dialog returns the configured script, and any other outcome returns
			// null.
			return isOk ? script : null;
		}
	}
}
