/*
 * Base class for commands that act on the workspace's current document. It stores the workspace
 * and shows the command whenever a document is current. It raises OnChanged when the document
 * switches and when a property of the document changes.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using System;
using System.ComponentModel;

namespace RalneRa.UI.Main.Commands
{
    public abstract class TextFileCommand : RalneRaCommand
    {
        protected Workspace2 Workspace { get; }

        public override bool IsVisible => Workspace.CurrentDocument != null;

        public TextFileCommand(Workspace2 workspace, IDialogService dialogService) : 
            base(dialogService)
        {
            Workspace = workspace;

            workspace.CurrentDocumentChanged += Change;
            workspace.CurrentDocumentPropertyChanged += Change;
        }

        private void Change(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void Workspace_CurrentDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Subclasses choose which property names cause a refresh, for example HasChanges for
            // saving or State for scripts.
            if (IsInterestedInDocumentPropertyChange(e.PropertyName))
                OnChanged();
        }

        protected abstract bool IsInterestedInDocumentPropertyChange(string propertyName);
    }
}
