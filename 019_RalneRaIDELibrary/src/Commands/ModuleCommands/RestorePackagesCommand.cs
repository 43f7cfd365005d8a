/*
 * Restores the NuGet packages of the active document's project. It tracks the current project
 * through document change events and sets the project once from the constructor with a direct
 * handler call. It forwards the project's StateChanged events as OnChanged, so CanExecute follows
 * the project's restore state.
 */
using System;
using System.Threading.Tasks;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using ProjectSystem = RalneRa.ProjectSystem;
using RalneRa.Model;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.ModuleCommands
{
    public class RestorePackagesCommand : RalneRaCommand
    {
        /// <summary>
        /// Holds the current document's project, or null. This is also the project whose packages
        /// are restored.
        /// </summary>
        ProjectSystem.IProject project;
        private readonly Workspace2 workspace;

        public override string Text => "Restore packages";
        public override string ScreenTip => "Restore all NuGet packages";
        public override string SuperTip => "All packages installed in the module are uninstalled and then reinstalled.";
        public override Uri ImageUri => ResourcesHelperIDE.RestoreUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Restore_16;

        public RestorePackagesCommand(Workspace2 workspace, IDialogService dialogService) :
            base(dialogService)
        {
            this.workspace = workspace;
            workspace.CurrentDocumentChanged += Workspace_CurrentDocumentChanged;
            Workspace_CurrentDocumentChanged(null, null);
        }

        private void Module_StateChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void Workspace_CurrentDocumentChanged(object sender, EventArgs e)
        {
            // Removing the handler before switching projects keeps a project that is no longer
            // current from refreshing this command.
            if (project != null)
                project.StateChanged -= Module_StateChanged;
            project = ((ProjectItem)workspace.CurrentDocument)?.Project;
            if (project != null)
                project.StateChanged += Module_StateChanged;

            OnChanged();
        }

        public override bool IsVisible => workspace.CurrentDocument != null;

        public override bool CanExecute() { return project?.State.CanRestore ?? false; }
        protected async override Task DoExecuteAsync()
        {
            // The returned task completes when the project's restore task does, and awaiting it
            // passes on any exception that restore task throws.
            await project.RestorePackagesAsync();
        }
    }
}
