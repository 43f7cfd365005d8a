/*
 * Lets overlapping callers share one prompt. The first caller starts the inner prompter and passes
 * its result or exception through a shared TaskCompletionSource. Callers arriving meanwhile await
 * that same task, and the last caller to finish clears it so that a later call prompts again.
 */
namespace RalneRa.Apps.Http
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class HttpRequestManager
    {
        private class ConsolidatedArgPrompter<K> : IArgPrompter<K>
        {
            /// <summary>
            /// Counts the calls currently inside PromptForArgAsync; only when it drops to zero may
            /// the pending source be cleared.
            /// </summary>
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
                TaskCompletionSource<K> source = null;
                Interlocked.Increment(ref this.count);
                try
                {
                    await this.semaphore.WaitAsync();
                    Func<Task<K>> action;

                    // A non-null source means a prompt is already pending, so this caller joins it
                    // instead of prompting again.
                    if (promptTaskSource == null)
                    {
                        source = promptTaskSource = new TaskCompletionSource<K>();
                        action = async () =>
                        {
                            try
                            {
                                var apiKey = await this.inner.PromptForArgAsync();
                                source.SetResult(apiKey);
                                return apiKey;
                            }
                            catch (Exception e)
                            {
                                source.SetException(e);
                                throw;
                            }
                        };
                    }
                    else
                    {
                        source = promptTaskSource;
                        action = () => source.Task;
                    }

                    // Released before awaiting, so callers arriving during a long prompt can reach
                    // the join branch instead of queueing behind the prompt.
                    this.semaphore.Release();
                    return await action();
                }
                finally
                {
                    if(Interlocked.Decrement(ref this.count) == 0)
                    {
                        // Clears the field only if it still holds this call's source. Example:
                        // three overlapping calls raise count to 3, and only the last of them to
                        // finish brings it to 0 and resets the field.
                        Interlocked.CompareExchange(ref this.promptTaskSource, null, source);
                    }
                }
            }
        }
    }
}
