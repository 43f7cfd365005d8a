using System;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public interface ICredentialsResolutionStrategy
    {
        TEngine Resolve<TEngine>(Func<string, TEngine> engineFactory, string connectionString);

        Task<TEngine> ResolveAsync<TEngine>(Func<string, Task<TEngine>> engineFactory, string connectionString, CancellationToken cancellationToken);
    }
}
