/*
 * Provides the licence context, either synchronously or as a task.
 */
using System.Threading.Tasks;

namespace Torbenex.Client.ContextLoading
{
    public interface ILicenceContextLoader
    {
        LicenceContext GetContext();
        Task<LicenceContext> GetContextAsync();
    }
}
