namespace Torbenex.Client
{
    using Torbenex.Client.ContextLoading;
    using Torbenex.Client.Http;
    using Torbenex.Client.LicenseSource;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <inheritdoc />
    public abstract class LicenseManager : ILicenseManager
    {
        private LocalLicenseSource localSource;
        private ILicenseSource networkSource;
        private ILicenseSource interactiveSource;
        private ILicenceContextLoader ctxLoader;
        private License currentLicense;
        private System.Collections.Generic.IEnumerable<ILicenseValidator> validators;
        private TorbenexHttpClient torbenexHttpClient;

        /// <summary>
        /// Provides a UI implementation, in charge of Activation by credentials, email or key
        /// </summary>
        protected abstract ILicensingUI CreateLicensingUI();

        /// <summary>
        /// ProductId
        /// </summary>
        private readonly Guid productId;

        /// <summary>
        /// Folder used to store local licenses
        /// </summary>
        private readonly string storageFolderPath;

        /// <summary>
        /// Public key used to verify the licenses
        /// </summary>
        private readonly string publicKeyXML;

        public LicenseManager(Guid productId, string storageFolderPath, string publicKeyXML)
        {
            torbenexHttpClient = new TorbenexHttpClient(ServerUrl);
            localSource = new LocalLicenseSource(new LocalStorage<License>(storageFolderPath));
            networkSource = new NetworkLicenseSource(torbenexHttpClient);
            interactiveSource = new InteractiveLicenseSource(torbenexHttpClient, CreateLicensingUI);
            this.productId = productId;
            this.storageFolderPath = storageFolderPath;
            this.publicKeyXML = publicKeyXML;
        }
        /// <summary>
        /// URL to webserver that provides licenses
        /// </summary>
        protected virtual string ServerUrl => "https://licensing.example/";

        /// <summary>
        /// Used to load contexts, Hardware Id, Username etc.
        /// </summary>
        protected virtual ILicenceContextLoader ContextLoader => ctxLoader ?? (ctxLoader = new LicenceContextLoader());

        /// <summary>
        /// Validators used to determine if a license is valid and only has access to the enabled features specified by the license
        /// </summary>
        protected IEnumerable<ILicenseValidator> Validators
        {
            get
            {
                var dateTimeProvider = new LocalDateTimeProvider();

                //create and assign validators if needed
                return this.validators ?? (this.validators = new ILicenseValidator[]
                {
                    new LicenseExpirationValidator(dateTimeProvider),
                    new LicenseContextValidator(this.productId),
                    new LicenseSignatureValidator(this.publicKeyXML),
                    new LicenseHeartbeatValidator(torbenexHttpClient, new LocalStorage<HeartbeatData>(this.storageFolderPath), dateTimeProvider, this.publicKeyXML),
                });
            }
        }

        /// <summary>
        /// Order in which to GetLicense attempts to retrieve a license
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ILicenseSource> GetSources()
        {
            return new[]
                {
                    this.localSource,
                    this.networkSource,
                    this.interactiveSource
                };
        }

        /// <inheritdoc />
        public event EventHandler CurrentLicenseChanged;

        /// <inheritdoc />
        public License CurrentLicense
        {
            get => this.currentLicense;
            private set
            {
                this.currentLicense = value;
                this.CurrentLicenseChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public void Initialize()
        {
            var license = this.localSource.GetLicense(this.productId);
            var ctx = ContextLoader.GetContext();

            if (IsValid(license, ctx))
            {
                this.CurrentLicense = license;
            }
        }

        /// <inheritdoc />
        public async Task InitializeAsync()
        {
            var storedLicense = await this.localSource.GetLicenseAsync(this.productId);
            var license = storedLicense;
            var ctx = await ContextLoader.GetContextAsync();

            if (IsValid(license, ctx))
            {
                this.CurrentLicense = storedLicense;
            }
        }

        /// <inheritdoc />
        public void EnsureAccess(Feature feature)
        {
            var ctx = ContextLoader.GetContext();

            if (IsValid(this.CurrentLicense, ctx) && this.CurrentLicense?.IsFeatureEnabled(feature) == true)
            {
                return;
            }

            var newLicence = FindLicence(feature, ctx);

            if (newLicence != null)
            {
                this.CurrentLicense = newLicence;
                this.localSource.StoreLicense(newLicence);
                this.CurrentLicenseChanged?.Invoke(this, EventArgs.Empty);
                return;
            }

            throw new UnauthorizedAccessException();
        }
        private License FindLicence(Feature requiredFeature, LicenceContext ctx)
        {
            foreach (var src in GetSources())
            {
                var lic = src.GetLicense(this.productId, ctx, requiredFeature);
                if (this.IsValid(lic, ctx) && lic.IsFeatureEnabled(requiredFeature))
                {
                    return lic;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses all validators to determine if a license is valid
        /// </summary>
        /// <param name="lic"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private bool IsValid(License lic, LicenceContext ctx)
        {
            return lic != null && Validators.All(v => v.IsLicenseValid(lic, ctx));
        }
    }
}
