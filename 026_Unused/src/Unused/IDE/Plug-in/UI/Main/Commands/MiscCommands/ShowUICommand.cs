/*
 * Ribbon command that shows the IDE for one workspace through the UIManager. It is the exact
 * inverse of the hide command: CanExecute and IsVisible are true only while the UI is hidden. The
 * subscription to the manager's visibility event keeps both values refreshed through OnChanged.
 */
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.UI.Undocked;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    class ShowUICommand : RalneRaCommand
    {
        /// <summary>
        /// Held so every Show binds the UI to the workspace that built this command.
        /// </summary>
        private readonly Workspace2 workspace;
        private readonly UIManager switchManager;

        public override System.Uri ImageUri => ResourcesHelperIDE.RibbonLogoUri;
        public override Bitmap Icon => Icons.Ribbon_Logo_32;
        public override string Text => "Open IDE";
        public override string ScreenTip => "Show the RalneRa UI";
        public override string SuperTip => "Shows the RalneRa user interface. This does not affect open documents and execution of scripts.";

        public override bool CanExecute()
        {
            // False while the UI is visible, so showing is never offered twice.
            return !switchManager.IsVisible;
        }

        protected override Task DoExecuteAsync()
        {
            // On the first call the task pane manager builds the pane; later calls only refocus
            // it, rebind it and make it visible.
            switchManager.Show(workspace);
            return Task.CompletedTask;
        }

        public override bool IsVisible => !switchManager.IsVisible;

        public ShowUICommand(Workspace2 workspace, UIManager switchManager, IDialogService dialogService)
            : base(dialogService)
        {
            this.workspace = workspace;
            this.switchManager = switchManager;
            this.switchManager.IsVisibleChanged += SwitchManager_IsVisibleChanged;
            // Publishes the starting state so the ribbon does not wait for the first visibility
            // change.
            OnChanged();
        }

        private void SwitchManager_IsVisibleChanged(object sender, System.EventArgs e)
        {
            OnChanged();
        }


    }
}
