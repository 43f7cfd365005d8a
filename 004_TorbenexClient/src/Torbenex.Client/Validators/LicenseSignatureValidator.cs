namespace Torbenex.Client
{
    /// <inheritdoc />
    /// <summary>
    ///    Validates that the license has not been altered and contains a valid signature verifying that it was generated with the correct private key.
    /// </summary>
    public class LicenseSignatureValidator : ILicenseValidator
    {
        private readonly string publicKeyXmlString;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseSignatureValidator"/> class.
        /// </summary>
        /// <param name="publicKeyXmlString">
        /// A RSA public key used to verify license signatures
        /// </param>       
        public LicenseSignatureValidator(string publicKeyXmlString)
        {
            this.publicKeyXmlString = publicKeyXmlString;
        }

        /// <inheritdoc />
        public bool IsLicenseValid(License lic, LicenceContext context)
        {
            return lic.Verify(this.publicKeyXmlString);
        }
    }
}
