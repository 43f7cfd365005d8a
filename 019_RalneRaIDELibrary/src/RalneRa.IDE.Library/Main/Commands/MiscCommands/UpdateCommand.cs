/*
 * A command that stays hidden and disabled until a background check finds a newer release package.
 * It then becomes visible, sets a tooltip naming both versions, and opens the updates dialog when
 * run. The constructor starts the check without awaiting it, the result arrives later through
 * OnChanged, and a failure is only logged.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using NLog;
using RalneRa.Common.UI;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;
using RalneRa.IDE.Library.Services;
using RalneRa.Services;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    public class UpdateCommand : RalneRaCommand
    {
        private readonly IDeploymentServiceClient deploymentClient;
        private readonly WindowService windowService;

        private bool updateAvailable;

        private ILogger logger = LogManager.GetLogger("UpdateCommand");
        /// <summary>
        /// Stays empty until an update is found; SuperTip returns it.
        /// </summary>
        private string tip = string.Empty;

        public UpdateCommand(IDeploymentServiceClient deploymentClient, WindowService windowService)
        {
            this.deploymentClient = deploymentClient;
            this.windowService = windowService;

            // Not awaited, so IsVisible is still false when the constructor returns; every
            // exception is caught inside InitAsync, so none escape through the ignored task.
            InitAsync();
        }

        private async Task InitAsync()
        {
            try
            {
                (await deploymentClient.TryGetUpdateAsync())
                    .Do(latestPackage =>
                    {
                        // Both fields are set before OnChanged, so listeners that re-read
                        // IsVisible and SuperTip see the new values.
                        updateAvailable = true;
                        tip = $"A new version of RalneRa ({latestPackage.Version}) is available (current version: {IDEGlobals.CurrentVersion}). Click this button to update. Note: you might need to close Excel before the update can be completed.";
                        OnChanged();
                    });
            }
            catch (Exception e)
            {
                logger.Error(e, "An error occured while checking for updates!");
            }
        }

        public override Uri ImageUri
        {
            get { return ResourcesHelperIDE.RibbonUpdateUri; }
        }

        public override Bitmap Icon
        {
            get { return Resources.Icons.Ribbon_Update_32; }
        }

        public override string Text
        {
            get { return "Update RalneRa"; }
        }

        public override string ScreenTip
        {
            get { return "Update RalneRa to latest version"; }
        }

        public override string SuperTip
        {
            get { return tip; }
        }

        public override bool IsVisible
        {
            get { return updateAvailable; }
        }

        /// <summary>
        /// Enabled exactly when visible, so the command can run only after an update has been
        /// found.
        /// </summary>
        public override bool CanExecute()
        {
            return IsVisible;
        }

        protected override Task DoExecuteAsync()
        {
            windowService.ShowUpdatesDialog();
            return Task.CompletedTask;
        }
    }
}
