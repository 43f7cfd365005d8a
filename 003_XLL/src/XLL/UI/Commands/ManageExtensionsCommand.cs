/*
 * A command that is always visible and can always run, and that opens the package manager through
 * the window service. The package handler and the folder applications container are stored only to
 * be passed to that call. The dialog service goes to the RalneRaCommand base.
 */
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.NuGet;
using RalneRa.XLL.ApplicationContainers;
using RalneRa.XLL.Resources;
using RalneRa.XLL.Services;

namespace RalneRa.XLL.UI.Commands
{
    internal class ManageExtensionsCommand : RalneRaCommand
    {
        private readonly PackageHandler packageHandler;
        private readonly FolderApplicationsContainer extensionsRegistry;
        private readonly WindowService windowService;
        public override Bitmap Icon => Icons.Ribbon_Extensions_32;
        public override string Text => "Extensions";
        public override string ScreenTip => "Opens the packages dialog";
        public override string SuperTip => "Opens the packages dialog";
        public override bool IsVisible => true;

        public override bool CanExecute()
        {
            return true;
        }

        public ManageExtensionsCommand(PackageHandler packageHandler, FolderApplicationsContainer extensionsRegistry,
            WindowService windowService, IDialogService dialogService) : base(dialogService)
        {
            this.packageHandler = packageHandler;
            this.extensionsRegistry = extensionsRegistry;
            this.windowService = windowService;
        }

        /// <summary>
        /// This command calls nothing on either collaborator itself; all work happens inside
        /// ShowPackageManager.
        /// </summary>
        protected override Task DoExecuteAsync()
        {
            windowService.ShowPackageManager(packageHandler, extensionsRegistry);
            // The task is complete on return, so any waiting for the package manager depends on
            // the window service.
            return Task.CompletedTask;
        }
    }
}
