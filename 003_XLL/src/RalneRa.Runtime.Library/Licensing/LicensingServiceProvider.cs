/*
 * Creates one licensing service per product. Each call builds an AppLicensingManager that shares
 * the provider's storage path, dialog service and tracker, and turns the logo bytes into a frozen
 * image. The manager is wrapped in a LicensingService, which records a telemetry entry for every
 * feature access check, whether it succeeds or fails.
 */
using System;
using System.Windows.Media.Imaging;
using Jot;
using RalneRa.Apps.Contract;
using RalneRa.Apps.Licensing;
using RalneRa.Tools;

namespace RalneRa.Runtime.Library.Licensing
{
    class LicensingServiceProvider : MBRO, ILicensingServiceProvider
    {
        private readonly string applicationId;
        private readonly Tracker tracker;
        private readonly IDialogService dialogService;
        private readonly string storagePath;

        public LicensingServiceProvider(string applicationId, Tracker tracker, IDialogService dialogService, string storagePath)
        {
            this.applicationId = applicationId;
            this.tracker = tracker;
            this.dialogService = dialogService;
            this.storagePath = storagePath;
        }

        public ILicensingService Create(Guid productId, string publicKey, string title, byte[] logoBytes,
            string buyUrl, string trialUrl, string communityUrl)
        {
            var licMan = new AppLicensingManager(storagePath, productId, publicKey, title, GetBitmapImageFromBytes(logoBytes),
                buyUrl, trialUrl, communityUrl, dialogService, tracker);
            return new LicensingService(applicationId, licMan);
        }

        private BitmapImage GetBitmapImageFromBytes(byte[] bytes)
        {
            // Null or empty bytes give a null logo rather than a decode error.
            if (bytes == null || bytes.Length == 0)
                return null;
            using (var mem = new System.IO.MemoryStream(bytes))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = mem;
                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the using block disposes the MemoryStream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                // A frozen image can be read from threads other than the one that created it.
                image.Freeze();
                return image;
            }
        }

        class LicensingService : MBRO, ILicensingService
        {
            TelemetryCollector telemetryCollector;
            readonly Torbenex.Client.ILicenseManager licenseManager;

            public LicensingService(string applicationId, Torbenex.Client.ILicenseManager licenseManager)
            {
                // Each service gets its own collector keyed by the provider's application id.
                this.telemetryCollector = new TelemetryCollector(applicationId);
                this.licenseManager = licenseManager;
            }

            public void EnsureAccess(byte featureFlag, string featureName)
            {
                try
                {
                    // Whether access is allowed is decided by the license manager; a denial is
                    // seen here only as an exception.
                    licenseManager.EnsureAccess(new Torbenex.Feature(featureFlag, featureName));
                    telemetryCollector.RegisterAppFeatureUsed("AppFeature", featureName);
                }
                catch
                {
                    // Any exception in the try, including one from the success telemetry call, is
                    // recorded under the Unauthorized name and then rethrown unchanged.
                    telemetryCollector.RegisterAppFeatureUsed("AppFeature[Unauthorized]", featureName);
                    throw;
                }
            }
        }
    }
}
