/*
 * Editor command that closes the current document tab in the workspace. It is enabled only while a
 * document is open.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    internal class CloseTabCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;

        public CloseTabCommand(Workspace2 workspace, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
        }

        public override bool CanExecute()
        {
            // A null current document means no tab is open, so there is nothing to close.
            return workspace.CurrentDocument != null;
        }

        protected override Task DoExecuteAsync()
        {
            workspace.CloseDocument();
            return Task.CompletedTask;
        }
    }
}
