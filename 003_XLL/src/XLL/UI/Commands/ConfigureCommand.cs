/*
 * A command that is always visible and can always run, and that opens the configuration dialog for
 * the injected config source through the window service. The dialog service is only passed to the
 * RalneRaCommand base.
 */
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.XLL.Configuration;
using RalneRa.XLL.Resources;
using RalneRa.XLL.Services;

namespace RalneRa.XLL.UI.Commands
{
    internal class ConfigureCommand : RalneRaCommand
    {
        private readonly IConfigsSource configsSource;
        private readonly WindowService windowService;

        public override Bitmap Icon => Icons.Ribbon_Miscellaneous_32;
        public override string Text => "Configure";
        public override string ScreenTip => "Configure the runtime and installed apps";
        public override string SuperTip => "Opens the configuration dialog that allows configuring the runtime itself as well as any configurable installed apps.";
        public override bool IsVisible => true;

        public override bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// The config source is not read here; it is stored and handed to the window service on
        /// each execution.
        /// </summary>
        public ConfigureCommand(IConfigsSource configsSource, WindowService windowService, IDialogService dialogService) : base(dialogService)
        {
            this.configsSource = configsSource;
            this.windowService = windowService;
        }

        protected override Task DoExecuteAsync()
        {
            // The task returned is already complete, so any waiting until the dialog closes
            // depends on ShowConfigDialog.
            windowService.ShowConfigDialog(configsSource);
            return Task.CompletedTask;
        }
    }
}
