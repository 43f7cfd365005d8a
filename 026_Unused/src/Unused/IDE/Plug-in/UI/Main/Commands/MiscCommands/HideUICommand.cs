/*
 * Ribbon command that hides the IDE through the UIManager. Both CanExecute and IsVisible mirror
 * the manager's IsVisible, so the button is shown and enabled only while the UI is visible. Every
 * visibility change calls OnChanged so the ribbon re-reads those values.
 */
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Resources;
using RalneRa.UI.Undocked;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    class HideUICommand : RalneRaCommand
    {
        private readonly UIManager switchManager;

        public override System.Uri ImageUri => ResourcesHelperIDE.RibbonLogoUri;
        public override Bitmap Icon => Icons.Ribbon_Logo_32;
        public override string Text => "Close IDE";
        public override string ScreenTip => "Closes the RalneRa UI";
        public override string SuperTip => "Closes the RalneRa IDE to free screen space in Excel. This does not close RalneRa documents nor affect the runtime.";

        public override bool CanExecute()
        {
            // Enabled only while the UI is showing, so it is never offered when there is nothing
            // to hide.
            return switchManager.IsVisible;
        }

        protected override Task DoExecuteAsync()
        {
            switchManager.Hide();
            // Hiding is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        public override bool IsVisible => switchManager.IsVisible;

        public HideUICommand(UIManager switchManager, IDialogService dialogService)
            : base(dialogService)
        {
            this.switchManager = switchManager;
            this.switchManager.IsVisibleChanged += SwitchManager_IsVisibleChanged;
            // Raised once at construction so the initial state is published before any visibility
            // change.
            OnChanged();
        }

        private void SwitchManager_IsVisibleChanged(object sender, System.EventArgs e)
        {
            OnChanged();
        }
    }
}
