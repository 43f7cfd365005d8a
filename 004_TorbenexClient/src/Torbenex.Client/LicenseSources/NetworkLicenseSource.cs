/*
 * Gets a license from the licensing server through the shared HTTP client, in both a blocking and
 * an async form. The required feature is sent as a single-bit mask together with the context's
 * hardware id and username. Any exception is turned into a null result, so callers see a failed
 * request the same way as having no license.
 */
namespace Torbenex.Client.LicenseSource
{
    using Torbenex.Client.Http;
    using System;
    using System.Threading.Tasks;

    /// <inheritdoc />
    /// <summary>
    ///    Retrieves a license from a server, server can be located locally and act as a cache/concentrator, or located in the cloud.
    /// </summary>
    public class NetworkLicenseSource : ILicenseSource
    {
        /// <summary>
        /// Supplied by the caller and shared with other components; this class never disposes it.
        /// </summary>
        private readonly TorbenexHttpClient serviceClient;

        public NetworkLicenseSource(TorbenexHttpClient serviceClient)
        {
            this.serviceClient = serviceClient;
        }

        public async Task<License> GetLicenseAsync(Guid productId, LicenceContext context, Feature requiredFeature)
        {
            try
            {
                // Awaiting inside the try block means faults from the async request are caught
                // here too, not only synchronous throws.
                return await this.serviceClient.GetLicenseAsync(productId, requiredFeature.ToBitFlags(), context.Hwid, context.Username);
            }
            catch
            {
                return null;
            }
        }

        public License GetLicense(Guid productId, LicenceContext context, Feature requiredFeature)
        {
            try
            {
                return this.serviceClient.GetLicense(productId, requiredFeature.ToBitFlags(), context.Hwid, context.Username);
            }
            catch
            {
                // Every failure, whether network, server or deserialization, becomes null here.
                return null;
            }
        }
    }
}
