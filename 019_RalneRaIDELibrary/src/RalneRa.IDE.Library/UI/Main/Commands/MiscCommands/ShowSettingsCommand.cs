/*
 * Ribbon command that opens the IDE settings window through the window service. It is always
 * visible and always enabled.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Resources;
using RalneRa.Services;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    internal class ShowSettingsCommand : RalneRaCommand
    {
        private readonly WindowService windowService;

        public override Uri ImageUri => ResourcesHelperIDE.CommonSettingsUri;
        public override Bitmap Icon => Icons.Common_Settings_16;

        public override string Text => "IDE Settings";
        public override string ScreenTip => "RalneRa IDE settings";
        public override string SuperTip => "Adjust RalneRa IDE settings";

        public ShowSettingsCommand(WindowService windowService, IDialogService dialogService) : base(dialogService)
        {
            this.windowService = windowService;
        }

        public override bool IsVisible => true;

        public override bool CanExecute() => true;

        protected override Task DoExecuteAsync()
        {
            // The window service decides how the settings window is shown; this command only
            // triggers it.
            windowService.Settings();
            return Task.CompletedTask;
        }
    }
}
