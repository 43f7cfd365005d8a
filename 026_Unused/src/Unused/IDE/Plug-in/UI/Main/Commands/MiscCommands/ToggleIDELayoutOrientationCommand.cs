/*
 * Ribbon command that swaps the docked IDE between bottom and right docking. Its image, icon and
 * text describe the target orientation, not the current one, so they must be re-read after every
 * change. The command is refreshed on the pane manager's PersistRequired event, raised on resize
 * and dock moves, on UI visibility changes, and directly after it runs. It can execute only while
 * the UI is visible.
 */
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Resources;
using RalneRa.UI.Undocked;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    class ToggleIDELayoutOrientationCommand : RalneRaCommand
    {
        private readonly TaskPaneManager tpManager;
        private readonly UIManager manager;

        public override System.Uri ImageUri
        {
            get
            {
                // Any orientation other than Vertical counts as horizontal, so the vertical image
                // is offered.
                if (tpManager.Orientation != TaskPaneOrientation.Vertical)
                {
                    return ResourcesHelperIDE.RibbonResetLayoutVerticalUri;
                }
                else
                {
                    return ResourcesHelperIDE.RibbonResetLayoutHorizontalUri;
                }
            }
        }

        public override System.Drawing.Bitmap Icon
        {
            get
            {
                if (tpManager.Orientation != TaskPaneOrientation.Vertical)
                {
                    return Icons.Ribbon_LayoutResetToVertical_16;
                }
                else
                {
                    return Icons.Ribbon_LayoutResetToHorizontal_16;
                }
            }
        }

        public override string Text
        {
            get
            {
                // E.g. while docked at the bottom (Horizontal) the button reads "Dock To Right".
                if (tpManager.Orientation != TaskPaneOrientation.Vertical)
                {
                    return "Dock To Right";
                }
                else
                {
                    return "Dock To Bottom";
                }
            }
        }
        public override string ScreenTip => "Toggle IDE layout orientation";
        public override string SuperTip => "Toggle IDE orientation from horizontal to vertical or vice versa";
        /// <summary>
        /// Disabled while the UI is hidden, since no pane would be repositioned.
        /// </summary>
        public override bool CanExecute() { return manager.IsVisible; }

        public ToggleIDELayoutOrientationCommand(TaskPaneManager paneManager, UIManager manager, IDialogService dialogService)
            : base(dialogService)
        {
            this.tpManager = paneManager;
            // The user dragging or resizing the pane can change orientation, so the labels are
            // refreshed on this event too.
            this.tpManager.PersistRequired += TpManager_PersistRequired;
            this.manager = manager;
            this.manager.IsVisibleChanged += Manager_IsVisibleChanged;
            OnChanged();
        }

        private void TpManager_PersistRequired(object sender, System.EventArgs e)
        {
            OnChanged();
        }

        private void Manager_IsVisibleChanged(object sender, System.EventArgs e)
        {
            OnChanged();
        }

        protected override Task DoExecuteAsync()
        {
            tpManager.ToggleLayoutOrientation();
            // Refreshes text and icon straight away instead of relying on the pane manager raising
            // an event for this change.
            OnChanged();
            return Task.CompletedTask;
        }
    }
}
