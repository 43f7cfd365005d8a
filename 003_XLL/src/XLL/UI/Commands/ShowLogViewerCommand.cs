/*
 * A toggle command for the log window. Its label follows the window service's LogVisible flag. It
 * subscribes to LogVisibleChanged so that OnChanged runs whenever the log is shown or hidden,
 * however that happens. Executing it hides the log if it is visible and shows it otherwise.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.XLL.Resources;
using RalneRa.XLL.Services;

namespace RalneRa.XLL.UI.Commands
{
    internal class ShowLogViewerCommand : RalneRaCommand
    {
        private WindowService windowService;

        public override Bitmap Icon => Icons.Ribbon_Logs_32;

        /// <summary>
        /// Worked out on every read, so the label only changes after OnChanged is raised and the
        /// value is read again.
        /// </summary>
        public override string Text => windowService.LogVisible ? "Hide logs" : "Show logs";

        public override string ScreenTip => "Display runtime logs";

        public override string SuperTip => "Display the runtime logs in a new window";

        public override bool IsVisible => true;

        public ShowLogViewerCommand(WindowService windowService, IDialogService dialogService) : base(dialogService)
        {
            // The handler never touches the field, so subscribing before the assignment is
            // harmless.
            windowService.LogVisibleChanged += WindowService_LogVisibleChanged;
            this.windowService = windowService;
        }

        private void WindowService_LogVisibleChanged(object sender, EventArgs _)
        {
            OnChanged();
        }

        public override bool CanExecute()
        {
            return true;
        }

        protected override Task DoExecuteAsync()
        {
            // Decided on the current state: a visible log is hidden, a hidden one is shown, and
            // the change event then updates the label.
            if (windowService.LogVisible)
            {
                windowService.HideLog();
            }
            else
            {
                windowService.ShowLog();
            }
            return Task.CompletedTask;
        }
    }
}
