namespace Torbenex.Client
{
    /// <inheritdoc />
    /// <summary>
    ///    Validates only license expiration
    /// </summary>
    public class LicenseExpirationValidator : ILicenseValidator
    {
        private readonly IDateTimeProvider dateTimeProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseExpirationValidator"/> class.
        /// </summary>
        /// <param name="dateTimeProvider">
        /// The date time provider.
        /// </param>
        public LicenseExpirationValidator(IDateTimeProvider dateTimeProvider)
        {
            this.dateTimeProvider = dateTimeProvider;
        }

        /// <inheritdoc />
        public bool IsLicenseValid(License lic, LicenceContext context)
        {
            return !lic.ExpiresOn.HasValue || lic.ExpiresOn > this.dateTimeProvider.Now();
        }
    }
}
