using System;
using System.Windows.Threading;
using RalneRa.Model;
using RalneRa.Tools;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Gives the editor the keyboard when its document becomes the current one or a line of it is asked for with focus.</summary>
    class GrabFocusBehavior(Workspace2 workspace, EventAggregator eventAggregator) : ICodeEditorBehavior
    {
        private CodeEditor codeEditor;
        private Subscription subscription;

        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            workspace.CurrentDocumentChanged += Workspace_CurrentDocumentChanged;
            subscription = eventAggregator.Subscribe(UIEvents.RequestFocusLineEvent, e =>
            {
                if (e.Focus && e.Item == codeEditor.Document)
                    Focus();
            });
            Workspace_CurrentDocumentChanged(this, EventArgs.Empty);
        }

        private void Workspace_CurrentDocumentChanged(object sender, EventArgs e)
        {
            if (workspace.CurrentDocument == codeEditor.Document)
                Focus();
        }

        private void Focus() => codeEditor.Dispatcher.BeginInvoke(new Action(() => codeEditor.avalonEditor.TextArea.Focus()), DispatcherPriority.Background);

        public void Uninstall(CodeEditor codeEditor)
        {
            workspace.CurrentDocumentChanged -= Workspace_CurrentDocumentChanged;
            subscription.Cancel();
        }
    }
}
