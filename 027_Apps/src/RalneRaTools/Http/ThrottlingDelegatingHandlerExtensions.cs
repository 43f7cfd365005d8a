/*
 * Limits how many HTTP requests run at once by putting a semaphore-guarded handler in front of an
 * inner handler; the extension method builds that wrapper. Requests over the limit wait
 * asynchronously for a slot. Queued and executing counts are traced when a logger is given.
 */
namespace RalneRa.Apps.Http
{
    using RalneRa.Apps.Contract;
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public static class ThrottlingDelegatingHandlerExtensions
    {
        public static HttpMessageHandler AddThrottling(this HttpMessageHandler handler, int maxParallelism, IRalneRaLogger logger = null) => new ThrottlingDelegatingHandler(maxParallelism, logger)
        {
            InnerHandler = handler
        };
    }

    // https://stackoverflow.com/a/41943618
    internal class ThrottlingDelegatingHandler : DelegatingHandler
    {
        private readonly IRalneRaLogger logger;
        /// <summary>
        /// One semaphore per handler instance, so the limit covers every request through the same
        /// client. With 20 slots, the 21st request waits until one finishes.
        /// </summary>
        SemaphoreSlim semaphore;


        int waitingCount = 0;
        int executingCount = 0;

        public ThrottlingDelegatingHandler(int maxParallelism, IRalneRaLogger logger = null)
        {
            semaphore = new SemaphoreSlim(maxParallelism);
            this.logger = logger;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Interlocked because many requests update the counters at once. Traced values are
            // snapshots and may already have changed when written.
            Interlocked.Increment(ref this.waitingCount);
            // Cancellation while waiting throws here, outside the try, so Release is not called
            // for a slot that was never taken.
            await semaphore.WaitAsync(cancellationToken);
            this.logger?.Trace($"Queued: {this.waitingCount}");
            Interlocked.Decrement(ref this.waitingCount);
            try
            {
                Interlocked.Increment(ref this.executingCount);
                return await base.SendAsync(request, cancellationToken);
            }
            finally
            {
                Interlocked.Decrement(ref this.executingCount);
                this.logger?.Trace($"Executing: {this.executingCount}");
                // Released in finally so a failed or cancelled send still frees its slot.
                semaphore.Release();
            }
        }
    }
}
