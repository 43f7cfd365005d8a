/*
 * Checks that a transferrable license has a current, signed heartbeat, which is stored as a ".htb"
 * file for each product. A stored heartbeat that passes Verify makes the license valid and starts
 * a background refresh. Otherwise the validator fetches a new heartbeat at once, stores it and
 * checks that one. The license is invalid if that fetch or check fails.
 */
namespace Torbenex.Client
{
    using Torbenex.Client.Http;

    /// <inheritdoc />
    /// <summary>
    ///    Validates that license is still valid by checking if heartbeat is still valid, and will attempt to refresh heartbeat if not.
    /// 
    ///    If unable to refresh heartbeat license is considered invalid.
    /// </summary>
    public class LicenseHeartbeatValidator : ILicenseValidator
    {
        private readonly TorbenexHttpClient torbenexHttpClient;
        private readonly ILocalStorage<HeartbeatData> store;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly string publicKeyXml;

        public LicenseHeartbeatValidator(TorbenexHttpClient torbenexHttpClient, ILocalStorage<HeartbeatData> store, IDateTimeProvider dateTimeProvider, string publicKeyXml)
        {
            this.torbenexHttpClient = torbenexHttpClient;
            this.store = store;
            this.dateTimeProvider = dateTimeProvider;
            this.publicKeyXml = publicKeyXml;
        }

        /// <inheritdoc />
        public bool IsLicenseValid(License lic, LicenceContext context)
        {
            //no need to verify licenses that do no require active heartbeat
            if (!lic.Transferrable)
            {
                // Licenses that are not transferrable skip the heartbeat check entirely.
                return true;
            }

            var filename = this.GetHeartbeatFileName(lic.ProductId);
            var heartbeat = this.store.Get(filename);
            // Verify requires a non-null heartbeat whose license id matches, whose ExpiresOn is
            // later than now, and whose signature is valid.
            if (Verify(lic, heartbeat))
            {
                // The refresh is started but not awaited, so true is returned before the new
                // heartbeat arrives, and any fault in the refresh is not observed here.
                this.UpdateHeartbeatAsync(lic);
                return true;
            }

            try
            {
                // Runs only when the stored heartbeat is missing, expired, mismatched or unsigned;
                // the fresh heartbeat is stored before it is checked.
                heartbeat = this.UpdateHeartbeat(lic);
                return Verify(lic, heartbeat);
            }
            catch
            {
                // Any error in fetching or storing the heartbeat makes the license invalid.
                return false;
            }
        }

        private HeartbeatData UpdateHeartbeat(License lic)
        {
            // Identifies the license to the server by its id and signature.
            HeartbeatData heartbeat = torbenexHttpClient.Heartbeat(lic.LicenseId, lic.Signature);
            this.store.Set(this.GetHeartbeatFileName(lic.ProductId), heartbeat);
            return heartbeat;
        }

        private async System.Threading.Tasks.Task<HeartbeatData> UpdateHeartbeatAsync(License lic)
        {
            HeartbeatData heartbeat = await torbenexHttpClient.HeartbeatAsync(lic.LicenseId, lic.Signature);
            // The result goes to the same store file as UpdateHeartbeat, so the next validation
            // reads the refreshed heartbeat.
            this.store.Set(this.GetHeartbeatFileName(lic.ProductId), heartbeat);
            return heartbeat;
        }

        private bool Verify(License license, HeartbeatData heartbeat)
        {
            // The checks short-circuit in order, so the more costly RSA verification runs only
            // after the id and expiry checks pass.
            return
                heartbeat != null &&
                heartbeat.LicenseId == license.LicenseId &&
                heartbeat.ExpiresOn > this.dateTimeProvider.Now() &&
                heartbeat.Verify(this.publicKeyXml);
        }

        /// <summary>
        /// Files are keyed by product, not by license id, so a license for the same product
        /// replaces the stored heartbeat.
        /// </summary>
        private string GetHeartbeatFileName(System.Guid productId)
        {
            return $"{productId}.htb";
        }
    }
}
