/*
 * A command that is hidden and can never run; executing it returns a completed task and has no
 * effect.
 */
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.XLL.Resources;

namespace RalneRa.XLL.UI.Commands
{
    internal class StopExecutionCommand : RalneRaCommand
    {
        public StopExecutionCommand(IDialogService dialogService) : base(dialogService)
        {
        }

        public override Bitmap Icon => Icons.Ribbon_Stop_32;
        public override string Text => "Stop";
        public override string ScreenTip => "Stops execution";
        public override string SuperTip => "Stops the execution of the runtime";
        public override bool IsVisible => false;

        /// <summary>
        /// Always false, matching IsVisible, so nothing in this command can trigger work.
        /// </summary>
        public override bool CanExecute()
        {
            return false;
        }

        /// <summary>
        /// The body is empty, so even a direct call has no effect beyond returning a completed
        /// task.
        /// </summary>
        protected override Task DoExecuteAsync()
        {
            return Task.CompletedTask;
        }
    }
}
