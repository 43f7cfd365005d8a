/*
 * Ribbon command that restores the default IDE layout through the UI manager. Its visibility
 * follows the manager's IsVisible, and a subscription to IsVisibleChanged makes bound UI query it
 * again.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Resources;
using RalneRa.UI.Undocked;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    internal class ResetIDELayoutCommand : RalneRaCommand
    {
        private readonly UIManager manager;

        public override Uri ImageUri => ResourcesHelperIDE.RibbonResetLayoutUri;
        public override Bitmap Icon => Icons.Ribbon_ResetLayout_16;

        public override string Text => "Reset Layout";
        public override string ScreenTip => "Reset IDE layout";
        public override string SuperTip => "Reset the IDE layout to the default layout";
        /// <summary>
        /// Read from the manager on each query, so it is only correct while the change subscription
        /// keeps the UI refreshing.
        /// </summary>
        public override bool IsVisible => manager.IsVisible;


        /// <summary>
        /// Always enabled; only visibility changes.
        /// </summary>
        public override bool CanExecute() => true;

        public ResetIDELayoutCommand(UIManager manager, IDialogService dialogService) : base(dialogService)
        {
            this.manager = manager;
            manager.IsVisibleChanged += Manager_IsVisibleChanged;
            // Called once at construction so the UI picks up the manager's current visibility
            // before any change event fires.
            OnChanged();
        }

        private void Manager_IsVisibleChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        protected override Task DoExecuteAsync()
        {
            // Layout reset is delegated entirely to the manager.
            manager.ResetIDELayout();
            return Task.CompletedTask;
        }
    }
}
