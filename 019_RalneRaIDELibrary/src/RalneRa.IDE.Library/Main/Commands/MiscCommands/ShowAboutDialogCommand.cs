/*
 * A command that opens the About window through the shared window service. It is always visible
 * and always enabled, so nothing about the current state hides it.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Resources;
using RalneRa.Services;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    internal class ShowAboutDialogCommand : RalneRaCommand
    {
        private readonly WindowService windowService;

        public override Uri ImageUri
        {
            get { return ResourcesHelperIDE.CommonAboutUri; }
        }

        public override Bitmap Icon
        {
            get { return Resources.Icons.Common_About_16; }
        }

        public override string Text
        {
            get { return "About"; }
        }

        public override string ScreenTip
        {
            get { return "Version and license"; }
        }

        public override string SuperTip
        {
            get { return "Shows the version of RalneRa and licensing information."; }
        }

        public ShowAboutDialogCommand(WindowService windowService)
        {
            this.windowService = windowService;
        }

        public override bool IsVisible
        {
            get { return true; }
        }

        public override bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// The About call runs before the task is returned, so a caller awaiting this command finds
        /// it already complete.
        /// </summary>
        protected override Task DoExecuteAsync()
        {
            windowService.About();
            return Task.CompletedTask;
        }
    }
}
