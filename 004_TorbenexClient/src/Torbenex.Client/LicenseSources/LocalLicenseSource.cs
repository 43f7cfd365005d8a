namespace Torbenex.Client.LicenseSource
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    ///     <see cref="LocalLicenseSource" /> returns licenses from local storage
    /// </summary>
    internal class LocalLicenseSource : ILicenseSource
    {
        private readonly ILocalStorage<License> store;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalLicenseSource"/> class.
        /// </summary>
        /// <param name="store">
        /// The store.
        /// </param>
        public LocalLicenseSource(ILocalStorage<License> store)
        {
            this.store = store;
        }

        public License GetLicense(Guid productId)
        {
            var name = GetFileName(productId);
            return store.Get(name);
        }

        public License GetLicense(Guid productId, LicenceContext ctx, Feature requiredFeature)
        {
            return GetLicense(productId);
        }


        public Task<License> GetLicenseAsync(Guid productId)
        {
            var name = GetFileName(productId);
            return store.GetAsync(name);
        }

        public Task<License> GetLicenseAsync(Guid productId, LicenceContext ctx, Feature requiredFeature)
        {
            return GetLicenseAsync(productId);
        }

        /// <summary>
        /// Stores a license in local storage
        /// </summary>
        /// <param name="licence">
        /// The license.
        /// </param>
        public void StoreLicense(License licence)
        {
            store.Set(GetFileName(licence.ProductId), licence);
        }

        /// <summary>
        /// Stores a license in local storage
        /// </summary>
        /// <param name="licence">
        /// The license.
        /// </param>
        public Task StoreLicenseAsync(License licence)
        {
            return store.SetAsync(GetFileName(licence.ProductId),licence);
        }

        /// <summary>
        /// Returns the file name of a license based on the product id
        /// </summary>
        /// <param name="productId">
        /// The product id.
        /// </param>
        /// <returns>
        /// File name as <see cref="string"/>
        /// </returns>
        private string GetFileName(Guid productId)
        {
            return $"{productId}.lic";
        }
    }
}
