/*
 * Builds the project of the active document and gives subclasses a hook for work that follows a
 * successful build. The constructor subscribes to document changes and calls the handler once
 * itself, so Project is set before the first query. Each document change moves the StateChanged
 * subscription to the new project and raises OnChanged. This keeps CanExecute, which reads the
 * project's build state, current.
 */
using System;
using System.Threading.Tasks;
using RalneRa.Model;
using ProjectSystem = RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Resources;
using RalneRa.Debugger;
using RalneRa.Common.UI;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.ModuleCommands
{
    public class BuildCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;
        private readonly IDialogService dialogService;

        protected ProjectSystem.IProject Project { get; private set; }

        public BuildCommand(Workspace2 workspace, IDialogService dialogService):
            base(dialogService)
        {
            this.workspace = workspace;
            this.dialogService = dialogService;
            workspace.CurrentDocumentChanged += Workspace_CurrentDocumentChanged;
            Workspace_CurrentDocumentChanged(null, null);
        }

        private void Module_StateChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void Workspace_CurrentDocumentChanged(object sender, EventArgs e)
        {
            // Detaching from the previous project stops its state changes from refreshing this
            // command once it is no longer current. If the same project comes back, the
            // remove-then-add sequence keeps a single handler.
            if (Project != null)
                Project.StateChanged -= Module_StateChanged;
            Project = ((ProjectSystem.ProjectItem)workspace.CurrentDocument)?.Project;
            if (Project != null)
                Project.StateChanged += Module_StateChanged;

            OnChanged();
        }

        public override bool IsVisible => workspace.DebuggerVM.State == TargetState.Detached
            && workspace.CurrentDocument != null;

        /// <summary>
        /// Returns false when the current document has no project.
        /// </summary>
        public override bool CanExecute() { return Project?.State.CanBuild ?? false; }
        protected async override Task DoExecuteAsync()
        {
            try
            {
                await Project.BuildAsync();
				OnBuildSuccessful();
            }
            catch (Exception ex)
            {
                // Exceptions from the build and from the OnBuildSuccessful hook of subclasses are
                // both reported here, so they do not leave the command.
                dialogService.ShowError(ex, "Failed to build project!");
            }
        }

		protected virtual void OnBuildSuccessful() { }
    }
}
