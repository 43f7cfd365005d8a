/*
 * Extends LicenseManager so license data is stored in a License subfolder of the given folder. It
 * supplies one activation view model as the licensing UI, and that view model's state is
 * registered with the Jot tracker.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Torbenex.Client;
using Torbenex.Client.LicenseSource;
using RalneRa.Apps.Contract;
using RalneRa.Licensing;

namespace RalneRa.Apps.Licensing
{
    public class AppLicensingManager : LicenseManager
    {
        private AppActivationVM vm;

        public AppLicensingManager(string storageFolder, Guid productId, string publicKey, string title,
            BitmapImage logo, string buyUrl, string trialUrl, string communityUrl, IDialogService dialogService, Jot.Tracker tracker)
            : base(productId, Path.Combine(storageFolder, "License"), publicKey)
        {
            this.vm = new AppActivationVM(dialogService, productId, title, logo, buyUrl, trialUrl, communityUrl);
            // The view model is registered with the tracker once, when the manager is built.
            tracker.Track(vm);
        }

        protected override ILicensingUI CreateLicensingUI()
        {
            // The same instance is returned on every call, so the tracked state and any UI state
            // carry over between activations.
            return vm;
        }

        class AppActivationVM : ActivationVM
        {
            public AppActivationVM(IDialogService dialogService, Guid productId, string title, BitmapImage logo,
                      string buyUrl, string trialUrl, string communityUrl)
                  : base(dialogService, title, logo, buyUrl, trialUrl, communityUrl)
            {
            }
        }
    }
}
