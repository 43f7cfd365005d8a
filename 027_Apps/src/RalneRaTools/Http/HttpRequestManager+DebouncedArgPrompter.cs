/*
 * A prompt wrapper that runs the inner prompter only when more than one second has passed since
 * the last prompt finished. Within that window it replays the last outcome instead: the stored
 * exception is thrown again if that prompt failed or was cancelled, otherwise the last answer is
 * returned.
 */
namespace RalneRa.Apps.Http
{
    using System;
    using System.Threading.Tasks;

    public partial class HttpRequestManager
    {
        private class DebouncedArgPrompter<K> : IArgPrompter<K>
        {
            private readonly IArgPrompter<K> inner;

            private DateTime lastDialogClose = DateTime.MinValue;
            private K response;
            private Exception ex;

            public DebouncedArgPrompter(IArgPrompter<K> inner)
            {
                this.inner = inner;
            }

            public async Task<K> PromptForArgAsync()
            {
                if (DateTime.Now > lastDialogClose.AddSeconds(1))
                {
                    // Reset before prompting so a stale failure cannot be replayed after a later
                    // successful prompt.
                    this.ex = null;
                    try
                    {
                        var response = await inner.PromptForArgAsync();
                        // Stored so calls inside the next second get the same key without another
                        // dialog.
                        return (this.response = response);
                     }
                     catch (Exception e)
                     {
                        this.ex = e;
                        throw;
                     }
                     finally
                     {
                         // Measured from when the prompt ended, so time the user spends in the
                         // dialog does not shorten the window.
                         lastDialogClose = DateTime.Now;
                     }

                }
                else if (this.ex != null)
                {
                    throw this.ex;

                }
                else
                {
                    return response;
                }
            }
        }
    }
}
