/*
 * Editor command that asks the code editor to autoformat the current document. It publishes a
 * request through the event aggregator, and the editor behavior that listens for it does the
 * formatting.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeEditor.Behaviors;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    internal class FormatCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;
        private readonly EventAggregator eventAggregator;

        public FormatCommand(Workspace2 workspace, EventAggregator eventAggregator, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
            this.eventAggregator = eventAggregator;
        }

        public override bool CanExecute()
        {
            // Disabled when no document is open, so the published payload is never null.
            return workspace.CurrentDocument != null;
        }

        protected override Task DoExecuteAsync()
        {
            // The current document is the payload, so the listener can tell which document to
            // format.
            eventAggregator.Send(ShortcutBehavior.AutoformatRequested, workspace.CurrentDocument);
            return Task.CompletedTask;
        }
    }
}
