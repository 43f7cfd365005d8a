/*
 * Opens the publish dialog for the project of the active document so the project can be published
 * as a package. The constructor subscribes to document changes and invokes the handler once
 * itself, so the project field is filled before the command is first queried. Each switch removes
 * the StateChanged handler from the old project, adds it to the new one and raises OnChanged. This
 * keeps CanExecute in step with the project's publish state.
 */
using System;
using System.Threading.Tasks;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using ProjectSystem = RalneRa.ProjectSystem;
using RalneRa.Model;
using RalneRa.Services;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.ModuleCommands
{
    public class PublishPackageCommand : RalneRaCommand
    {
        /// <summary>
        /// Holds the current document's project, or null when there is none. DoExecuteAsync passes
        /// this field to the publish dialog.
        /// </summary>
        ProjectSystem.IProject project;
        private readonly Workspace2 workspace;
        private readonly WindowService windowService;

        public override string Text => "Publish";
        public override string ScreenTip => "Publish this module as a package";
        public override string SuperTip => "Publish this module as a NuGet package so other people can use it. Use this to share code and C#/Excel functions with your colleagues, clients and the community.";
        public override Uri ImageUri => ResourcesHelperIDE.PublishUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Publish_16;

        public PublishPackageCommand(Workspace2 workspace, WindowService windowService, IDialogService dialogService) :
            base(dialogService)
        {
            this.workspace = workspace;
            this.windowService = windowService;
            workspace.CurrentDocumentChanged += Workspace_CurrentDocumentChanged;
            Workspace_CurrentDocumentChanged(null, null);
        }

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

        /// <summary>
        /// Returns false when no project is tracked.
        /// </summary>
        public override bool CanExecute() { return project?.State.CanPublish ?? false; }
        protected override Task DoExecuteAsync()
        {
            windowService.ShowPublishDialog(project);
            return Task.CompletedTask;
        }
    }
}
