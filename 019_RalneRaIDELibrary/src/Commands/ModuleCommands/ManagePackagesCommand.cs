/*
 * Opens the package manager for the project of the active document. The constructor subscribes to
 * document changes and runs the handler once to pick up the current project. Each change moves the
 * StateChanged subscription to the new project before raising OnChanged. CanExecute depends on
 * whether the project can manage dependencies, so those state changes cause it to be evaluated
 * again.
 */
using System;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using ProjectSystem = RalneRa.ProjectSystem;
using RalneRa.Services;

namespace RalneRa.UI.Main.Commands.ModuleCommands
{
    public class ManagePackagesCommand : RalneRaCommand
    {
        /// <summary>
        /// Holds the current document's project, or null when no document is open. It is kept so
        /// that its StateChanged handler can be removed later.
        /// </summary>
        ProjectSystem.IProject project;
        private readonly Workspace2 workspace;
        private readonly WindowService windowService;

        public ManagePackagesCommand(Workspace2 workspace, WindowService windowService, IDialogService dialogService) :
            base(dialogService)
        {
            this.workspace = workspace;
            this.windowService = windowService;
            workspace.CurrentDocumentChanged += Workspace_CurrentDocumentChanged;
            Workspace_CurrentDocumentChanged(null, null);
        }

        public override string Text => "Manage packages";
        public override string ScreenTip => "Manage NuGet packages";
        public override string SuperTip => "Install or uninstall NuGet packages to/from this project.";
        public override Uri ImageUri => ResourcesHelperIDE.ManagePackagesUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.ExplorerCM_Manage_16;

        private void Module_StateChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void Workspace_CurrentDocumentChanged(object sender, EventArgs e)
        {
            if (project != null)
                project.StateChanged -= Module_StateChanged;
            project = ((ProjectItem)workspace.CurrentDocument)?.Project;
            if (project != null)
                project.StateChanged += Module_StateChanged;

            OnChanged();
        }

        public override bool IsVisible => workspace.CurrentDocument != null;

        public override bool CanExecute() { return project?.State.CanManageDependencies ?? false; }
        protected override Task DoExecuteAsync()
        {
            // The project is read again from the current document here, instead of from the
            // tracked field.
            windowService.ShowPackageManager(((ProjectSystem.ProjectItem)workspace.CurrentDocument).Project);
            return Task.CompletedTask;
        }
    }
}
