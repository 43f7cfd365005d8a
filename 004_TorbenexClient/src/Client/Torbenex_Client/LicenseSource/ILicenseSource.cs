/*
 * Obtains a license for a product, licence context and required feature, either synchronously or
 * as a task.
 */
using System.Threading.Tasks;
using Torbenex.Client.ContextLoading;

namespace Torbenex.Client.LicenseSource
{
    public interface ILicenseSource
    {
        Task<License> GetLicenseAsync(System.Guid productId, LicenceContext ctx, Feature requiredFeature);
        License GetLicense(System.Guid productId, LicenceContext ctx, Feature requiredFeature);
    }
}
