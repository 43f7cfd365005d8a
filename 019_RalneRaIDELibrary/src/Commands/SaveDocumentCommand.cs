/*
 * Saves the active document and is enabled only while that document has unsaved changes. The base
 * class wires up the document events. This class names HasChanges as the only property change that
 * should refresh the command.
 */
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using System;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands
{
    internal class SaveDocumentCommand : TextFileCommand
    {
        public override Uri ImageUri => ResourcesHelperIDE.RibbonSaveUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Save_32;
        public override string Text => "Save";
        public override string ScreenTip => "Save the current file";
        public override string SuperTip => "Save the current RalneRa code file.";

        public SaveDocumentCommand(Workspace2 workspace, IDialogService dialogService) :
            base(workspace, dialogService)
        {
        }

        public override bool CanExecute()
        {
            return Workspace.CurrentDocument.HasChanges;
        }

        protected override bool IsInterestedInDocumentPropertyChange(string propertyName)
        {
            // Only a change to HasChanges can change the result of CanExecute, so other property
            // names are ignored.
            return propertyName == nameof(ProjectSystem.TxtFileItem.HasChanges);
        }

        protected override Task DoExecuteAsync()
        {
            // Saving is synchronous here, so an already completed task is returned.
            Workspace.CurrentDocument.Save();
            return Task.CompletedTask;
        }
    }
}
