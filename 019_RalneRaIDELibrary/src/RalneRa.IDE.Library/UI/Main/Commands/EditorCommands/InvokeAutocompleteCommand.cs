/*
 * Editor command that asks the code editor to open autocompletion for the current document. It
 * publishes a request through the event aggregator and leaves the work to the listening editor
 * behavior.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeEditor.Behaviors;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    internal class InvokeAutocompleteCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;
        private readonly EventAggregator eventaggregator;

        public InvokeAutocompleteCommand(Workspace2 workspace, EventAggregator eventaggregator, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
            this.eventaggregator = eventaggregator;
        }

        public override bool CanExecute()
        {
            // Disabled when no document is open.
            return workspace.CurrentDocument != null;
        }

        protected override Task DoExecuteAsync()
        {
            // Sends the current document as the payload so the listener can tell which editor
            // should show completion.
            eventaggregator.Send(ShortcutBehavior.AutocompleteRequested, workspace.CurrentDocument);
            return Task.CompletedTask;
        }
    }
}
