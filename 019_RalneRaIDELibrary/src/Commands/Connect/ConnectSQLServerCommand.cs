/*
 * Offers a ribbon command that creates a Microsoft SQL Server script in a given project and lets
 * the user configure it before it is returned. The base class receives the workspace, project
 * source, license manager and dialog service. This class only adds the window service that shows
 * the configuration dialog.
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
    public class ConnectSQLServerCommand : ConnectCommandBase
    {
        /// <summary>
        /// Used in CreateScript to show the script configuration dialog.
        /// </summary>
        private readonly WindowService windowService;

        public override Uri ImageUri => ResourcesHelperIDE.RibbonSqlServerUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_SqlServer_32;
        public override string ScreenTip => "New Microsoft SQL Server script";
        public override string SuperTip => "Creates a new interactive SQLServer script and lets you customize the connection settings and data context of the script.";
        public override string Text => "Microsoft SQL Server";

        public ConnectSQLServerCommand(Workspace2 workspace, ProjectsSource projectsSource, WindowService windowService, LicenseManager licenseManager, IDialogService dialogService) :
            base(workspace, projectsSource, licenseManager, dialogService)
        {
            this.windowService = windowService;
        }

        protected override InteractiveScript CreateScript(ProjectWithScripting module)
        {
            var script = module.NewMsSqlScript();

            var isOk = windowService.ConfigureScriptDialog(script);
            // If the dialog is not confirmed, the script that was just created is not handed back
            // and null is returned instead.
            return isOk ? script : null;
        }
    }
}
