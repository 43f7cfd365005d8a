/*
 * Editor command that toggles line comments in the current code file by calling the file's own
 * ToggleLineComment.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    internal class ToggleLineCommentCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;
        private readonly EventAggregator eventAggregator;

        public ToggleLineCommentCommand(Workspace2 workspace, EventAggregator eventAggregator, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
            this.eventAggregator = eventAggregator;
        }

        public override bool CanExecute()
        {
            // Enabled only when the active document is a CodeFile.
            return workspace.CurrentDocument is CodeFile;
        }

        /// <summary>
        /// The as-cast that follows depends on the CodeFile check in CanExecute having passed.
        /// </summary>
        protected override Task DoExecuteAsync()
        {
            (workspace.CurrentDocument as CodeFile).ToggleLineComment();
            return Task.CompletedTask;
        }
    }
 }
