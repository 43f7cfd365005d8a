/*
 * Holds the current license, raises an event when it changes, checks feature access, and
 * initializes synchronously or asynchronously.
 */
using System.Threading.Tasks;

namespace Torbenex.Client
{
    public interface ILicenseManager
    {
        License CurrentLicense { get; }
        event System.EventHandler CurrentLicenseChanged;

        void EnsureAccess(Feature feature);
        void Initialize();
        Task InitializeAsync();
    }
}
