namespace RalneRa.Apps.Http
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class HttpRequestManager
    {
        private class ConsolidatedArgPrompter<K> : IArgPrompter<K>
        {
            private int count = 0;
            private readonly IArgPrompter<K> inner;
            private SemaphoreSlim semaphore = new SemaphoreSlim(1);
            private TaskCompletionSource<K> promptTaskSource;

            public ConsolidatedArgPrompter(IArgPrompter<K> inner)
            {
                this.inner = inner;
            }

            public async Task<K> PromptForArgAsync()
            {
                this.count++;
                try
                {
                    await this.semaphore.WaitAsync();
                    Func<Task<K>> action;

                    if (promptTaskSource == null)
                    {
                        promptTaskSource = new TaskCompletionSource<K>();
                        action = async () =>
                        {
                            try
                            {
                                var apiKey = await this.inner.PromptForArgAsync();
                                this.promptTaskSource.SetResult(apiKey);
                                return apiKey;
                            }
                            catch (Exception e)
                            {
                                this.promptTaskSource.SetException(e);
                                throw;
                            }
                        };
                    }
                    else
                    {
                        action = () => this.promptTaskSource.Task;
                    }

                    this.semaphore.Release();
                    return await action();
                }
                finally
                {
                    if(Interlocked.Decrement(ref this.count) == 0)
                    {
                        this.promptTaskSource = null;
                    }
                }
            }
        }
    }
}
