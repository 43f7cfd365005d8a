/*
 * Editor command that jumps to the definition of the symbol at the cursor. It looks up the
 * definition asynchronously, opens the document that holds it, then publishes a request to focus
 * the target line.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    internal class GoToDefinitionCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;
        private readonly EventAggregator eventAggregator;

        public GoToDefinitionCommand(Workspace2 workspace, EventAggregator eventAggregator, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Enabled for any open document, even though only code files do anything when executed.
        /// </summary>
        public override bool CanExecute() => workspace.CurrentDocument != null;

        protected override async Task DoExecuteAsync()
        {
            // Documents that are not CodeFile instances are silently ignored.
            if (workspace.CurrentDocument is CodeFile file)
            {
                var definition = await file.FindCurrentSymbolDefinitionAsync();
                // A null result means no definition was found, and nothing is opened.
                if (definition != null)
                {
                    // The document is opened first so the focus request that follows refers to an
                    // open document.
                    workspace.OpenDocument(definition.Item);
                    eventAggregator.Send(UIEvents.RequestFocusLineEvent, definition);
                }
            }
        }
    }
}
