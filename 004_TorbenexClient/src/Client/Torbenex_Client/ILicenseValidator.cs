/*
 * Decides whether a license is valid for a given licence context.
 */
namespace Torbenex.Client
{
    public interface ILicenseValidator
    {
        bool IsLicenseValid(License lic, LicenceContext context);
    }
}
