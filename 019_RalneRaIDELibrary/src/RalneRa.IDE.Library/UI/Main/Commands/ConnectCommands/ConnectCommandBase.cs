/*
 * Base for commands that create a script for the active project and open it in the workspace.
 * Execution checks feature access, resolves the selected project, asks the subclass to build the
 * script, and opens whatever it returns.
 */
using Torbenex.Client;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.ConnectCommands
{
    public abstract class ConnectCommandBase : RalneRaCommand
    {
        private readonly Workspace2 workspace;
        private readonly ProjectsSource projectsSource;
        private readonly LicenseManager licenseManager;

        public ConnectCommandBase(Workspace2 workspace, ProjectsSource projectsSource, LicenseManager licenseManager, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
            this.projectsSource = projectsSource;
            this.licenseManager = licenseManager;
        }

        public override bool CanExecute() => true;

        /// <summary>
        /// The license check runs before the project lookup, so access is checked before any
        /// project choice is made.
        /// </summary>
        protected override async Task DoExecuteAsync()
        {
            licenseManager.EnsureAccess(Features.IDEFeatures);
            var selectedModule = projectsSource.GetOrChooseSelectedProject();

            if (selectedModule == null)
                throw new System.Exception("No project is marked as active, cannot determine which project the new script should belong to.");

            // A null script opens nothing and raises no error.
            var script = CreateScript(selectedModule);
            if (script != null) await workspace.OpenDocumentAsync(script);
        }

        /// <summary>
        /// Returning null here quietly cancels the command.
        /// </summary>
        protected abstract InteractiveScript CreateScript(ProjectWithScripting module);
    }
}
