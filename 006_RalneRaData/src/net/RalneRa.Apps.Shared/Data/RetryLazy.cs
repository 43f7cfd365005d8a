using System;

namespace RalneRa.Data
{
    // We created RetryLazy instead of using .NET's Lazy because it retries faulted initialization when re-accessed.
    public class RetryLazy<T>
    {
        private Lazy<T> lazy;
        private readonly Func<T> valueFactory; // this is needed since Lazy does not expose the valueFactory
        private readonly Action<Exception> processException;
        public RetryLazy(Func<T> valueFactory, Action<Exception> processException = null)
        {
            this.valueFactory = valueFactory;
            this.processException = processException;
            this.lazy = new Lazy<T>(valueFactory);
        }
        public T Value
        {
            get
            {
                try
                {
                    return this.lazy.Value;
                }
                catch (Exception ex)
                {
                    processException?.Invoke(ex);

                    this.lazy = new Lazy<T>(valueFactory);

                    throw;
                }
            }
        }

        public bool IsValueCreated => lazy.IsValueCreated;
    }
}
