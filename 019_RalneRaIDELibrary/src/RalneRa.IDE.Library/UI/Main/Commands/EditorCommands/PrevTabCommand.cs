/*
 * Editor command that activates the tab before the current one, wrapping from the first tab to the
 * last.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using System.Linq;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    internal class PrevTabCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;

        public PrevTabCommand(Workspace2 workspace, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
        }

        public override bool CanExecute()
        {
            return workspace.CurrentDocument != null;
        }

        protected override Task DoExecuteAsync()
        {
            // Documents is copied to a list to get the index of the active document.
            int index = workspace.Documents.ToList().IndexOf(workspace.CurrentDocument);
            var count = workspace.Documents.Count();
            // Adding count before the modulo keeps the index non-negative, because C# % keeps the
            // sign. With 4 tabs and index 0, (0-1+4)%4 = 3 selects the last tab.
            workspace.CurrentDocument = workspace.Documents.ElementAt((index - 1 + count) % count);

            return Task.CompletedTask;
        }
    }
}
