/*
 * Wraps a CancellationTokenSource so that disposing the wrapper cancels its token, which lets code
 * that takes an IDisposable signal cancellation to whoever holds Token.
 */
using System;
using System.Threading;

namespace RalneRa.XLL.Registration
{
    sealed class CancellationDisposable : IDisposable
    {
        private readonly CancellationTokenSource cts;

        public CancellationDisposable(CancellationTokenSource cts)
        {
            if (cts == null)
                throw new ArgumentNullException(nameof(cts));

            this.cts = cts;
        }

        public CancellationDisposable() : this(new CancellationTokenSource()) { }

        public CancellationToken Token => cts.Token;

        public void Dispose()
        {
            // Cancels the source rather than disposing it, so Token can still be read afterwards.
            cts.Cancel();
        }
    }
}
