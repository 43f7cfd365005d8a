/*
 * Internal binding contract that loads data asynchronously with cancellation and starts and stops
 * synchronization.
 */
using System.Threading.Tasks;
using System.Threading;

namespace RalneRa.Apps
{
    interface IBinding
    {
        Task InitializeDataAsync(CancellationToken cancellationToken);
        void StartSync();
        void StopSync();
    }
}
