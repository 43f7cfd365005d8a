using System;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    /// <summary>
    /// Fills the credentials placeholders of a connection string and connects with it.
    /// </summary>
    public interface ICredentialsResolutionStrategy
    {
        TEngine Resolve<TEngine>(Func<string, TEngine> engineFactory, string connectionString);

        Task<TEngine> ResolveAsync<TEngine>(Func<string, Task<TEngine>> engineFactory, string connectionString, CancellationToken cancellationToken);
    }
}
