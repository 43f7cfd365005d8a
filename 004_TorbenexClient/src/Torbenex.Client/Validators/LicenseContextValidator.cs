namespace Torbenex.Client
{
    using System;
    using System.Text.RegularExpressions;

    /// <inheritdoc />
    /// <summary>
    ///    Performs the following validations:
    ///    * Validates that product ids match
    ///    * Validates that username matches if specified.
    ///    * Validates that hardware Id matches
    /// </summary>
    public class LicenseContextValidator: ILicenseValidator
    {
        private readonly Guid productId;

        public LicenseContextValidator(Guid productId)
        {
            this.productId = productId;
        }

        /// <inheritdoc />
        public bool IsLicenseValid(License lic, LicenceContext context)
        {
            if (lic.ProductId != productId)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(lic.Username) && lic.Username.ToUpper() != context.Username.ToUpper())
            {
                return false;
            }

            if (RemoveWhitespace(lic.HardwareId) != RemoveWhitespace(context.Hwid))
            {
                return false;
            }

            return true;

        }

        private string RemoveWhitespace(string str)
        {
            return Regex.Replace(str, @"\s*", "");
        }
    }
}
