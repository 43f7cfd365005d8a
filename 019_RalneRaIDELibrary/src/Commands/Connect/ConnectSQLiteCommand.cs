/*
 * Offers a ribbon command that creates a SQLite script in a given project and returns it straight
 * away, with no configuration step. The base class receives the workspace, project source, license
 * manager and dialog service.
 */
using System;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using RalneRa.UI.Main.Commands.ConnectCommands;
using Torbenex.Client;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library;
using RalneRa.Model;

namespace RalneRa.UI.Main.Commands
{
    public class ConnectSQLiteCommand : ConnectCommandBase
    {
        public override Uri ImageUri => ResourcesHelperIDE.RibbonSqlUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Sql_32;
        public override string ScreenTip => "New SQLite script";
        public override string SuperTip => "Creates a new interactive SQLite script that works with data from the current workbook.";
        public override string Text => "SQL";

        public ConnectSQLiteCommand(Workspace2 workspace, ProjectsSource projectsSource, LicenseManager licenseManager, IDialogService dialogService) : 
            base(workspace, projectsSource, licenseManager, dialogService)
        {
        }

        protected override InteractiveScript CreateScript(ProjectWithScripting module)
        {
            // No dialog is shown here, unlike the custom SQLite and SQL Server commands, so
            // whatever NewSQLiteScript returns is passed back unchanged.
            var script = module.NewSQLiteScript();
            return script;
        }
    }
}
