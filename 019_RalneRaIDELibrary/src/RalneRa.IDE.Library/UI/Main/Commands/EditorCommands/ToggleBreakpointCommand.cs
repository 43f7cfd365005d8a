/*
 * Editor command that toggles a breakpoint in the current code file. It publishes a request that
 * the breakpoint margin behavior handles.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeEditor.Behaviors;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    internal class ToggleBreakpointCommand : RalneRaCommand
    {
        private readonly Workspace2 workspace;
        private readonly EventAggregator eventAggregator;

        public ToggleBreakpointCommand(Workspace2 workspace, EventAggregator eventAggregator, IDialogService dialogService) : base(dialogService)
        {
            this.workspace = workspace;
            this.eventAggregator = eventAggregator;
        }

        public override bool CanExecute()
        {
            // Enabled only for code files that carry a breakpoint collection; other documents and
            // code files with null Breakpoints disable it.
            return workspace.CurrentDocument is CodeFile codeFile && codeFile.Breakpoints != null;
        }

        protected override Task DoExecuteAsync()
        {
            // The payload is null, unlike the format and autocomplete requests, so the event
            // carries no document.
            eventAggregator.Send(BreakpointMarginBehavior.ToggleBreapointRequested, null);
            return Task.CompletedTask;
        }
    }
}
