/*
 * Obtains an OAuth authorization code for a request URL, a redirect URI and an expected state.
 */
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Authentication
{
    public interface IOAuthAccessCodeStrategy
    {
        Task<string> GetAccessCodeAsync(string authRequestUri, string redirectUri, string state, CancellationToken cancellationToken);
    }
}
