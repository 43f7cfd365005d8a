/*
 * Provides a ribbon command that asks the license manager for access to IDE features and is
 * visible only while no license is current. The constructor subscribes to license changes and
 * starts the manager's asynchronous initialization. The change event and the end of that
 * initialization both raise OnChanged, so the ribbon reads IsVisible again.
 */
using System;
using System.Threading.Tasks;
using RalneRa.Tools;
using Torbenex.Client;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;
using RalneRa.Common.UI;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    internal class ActivateLicenseCommand : RalneRaCommand
    {
        private readonly ILicenseManager licenser;

        public override Uri ImageUri => ResourcesHelperIDE.RibbonLicenseUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_License_32;
        public override string Text => "Activate";
        public override string ScreenTip => "Activate RalneRa";
        public override string SuperTip => "Activates a version of RalneRa based on your license type";

        public ActivateLicenseCommand(ILicenseManager licenser, IDialogService dialogService) :
            base(dialogService)
        {
            this.licenser = licenser;
            this.licenser.CurrentLicenseChanged += Licenser_CurrentLicenseChanged;

            // ContinueWith runs its continuation whether initialization succeeds or fails, so
            // visibility is refreshed once the license state has settled either way.
            this.licenser.InitializeAsync().ContinueWith((prev) => OnChanged());
        }

        private void Licenser_CurrentLicenseChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        public override bool IsVisible => licenser.CurrentLicense == null;

        public override bool CanExecute() { return true; }
        protected override Task DoExecuteAsync()
        {
            try
            {
	            licenser.EnsureAccess(Features.IDEFeatures);
            }
            catch (Exception)
            {
            }
            return Task.CompletedTask;
        }
    }
}
