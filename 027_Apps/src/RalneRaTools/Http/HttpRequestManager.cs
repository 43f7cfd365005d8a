/*
 * Sends HTTP requests that need an API key. The stored key is tried first. If the response marks
 * it invalid, the user is prompted repeatedly until a key works, and that key is then saved.
 * Prompting passes through a consolidating wrapper and then a debouncing one. Each attempt builds
 * a fresh request from the key through the caller's factory.
 */
namespace RalneRa.Apps.Http
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using RalneRa.Apps.Contract;

    public partial class HttpRequestManager
    {
        private readonly IRalneRaLogger logger;
        private PromptRetryEvaluator<string,string> evaluator;

        private HttpClient Client { get; }

        public HttpRequestManager(HttpClient client, IArgPrompter<string> apiKeyPrompter, IArgStore<string> argStore, IRalneRaLogger logger)
        {
            this.Client = client;
            this.logger = logger;

            // The debouncer is the outermost wrapper, so a call made within a second of a finished
            // prompt gets that prompt's outcome without reaching the consolidator.
            apiKeyPrompter = new DebouncedArgPrompter<string>(new ConsolidatedArgPrompter<string>(apiKeyPrompter));
            this.evaluator = new PromptRetryEvaluator<string,string>(argStore, apiKeyPrompter);
        }

        public async Task<string> SendAsync(Func<string, HttpRequestMessage> requestFactory, CancellationToken cancellationToken)
        {
            // Each attempt returns InvalidResult for key errors and the content on success, and
            // throws otherwise. Only key errors lead to another try with a new key.
            return await this.evaluator.EvalAsync(async apiKey =>
            {
                // Built per attempt, because an HttpRequestMessage cannot be sent twice and the
                // key may differ between attempts.
                var httpRequestMessage = requestFactory(apiKey);
                var response = await this.Client.SendAsync(httpRequestMessage, cancellationToken);
                var contentText = await response.Content.ReadAsStringAsync();
                // Checked before the status code, so a subclass can treat even a 2xx body as a bad
                // key.
                if (this.IsInvalidKeyResponse(response, contentText))
                {
                    this.logger.Error("Authentication error: " + contentText);
                    return EvalResult<string>.InvalidResult;
                }
                

                if (response.IsSuccessStatusCode)
                {
                    return new EvalResult<string>(contentText);
                }

                throw new Exception($"An error ocurred while sending the http request. Status = {response.StatusCode}, Message = {contentText}.");
            });
        }

        /// <summary>
        /// By default, only 401 and 403 mean the key was rejected.
        /// </summary>
        protected virtual bool IsInvalidKeyResponse(HttpResponseMessage response, string message) => response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden;

        /// <summary>
        /// Holds the try-stored-key, then prompt-until-success loop, independent of HTTP.
        /// </summary>
        private class PromptRetryEvaluator<T,K>
        {
            public PromptRetryEvaluator(IArgStore<K> argStore, IArgPrompter<K> prompter)
            {
                this.ArgStore = argStore;
                this.Prompter = prompter;
            }

            protected IArgStore<K> ArgStore { get; }

            protected IArgPrompter<K> Prompter { get; }

            /// <summary>
            /// A stored key that fails falls through to prompting. The loop has no attempt limit
            /// and ends only on success or when the prompter throws, as on a cancelled dialog. Only
            /// a key from the prompter is saved; a stored key that works is not rewritten.
            /// </summary>
            public async Task<T> EvalAsync(Func<K, Task<EvalResult<T>>> func)
            {
                K apiKey;
                if (ArgStore.TryGetArg(out apiKey))
                {
                    var result = await func(apiKey);
                    if (result.Success)
                    {
                        return result.Result;
                    }
                }

                EvalResult<T> result2;

                do
                {
                    apiKey = await Prompter.PromptForArgAsync();

                    result2 = await func(apiKey);
                }
                while (!result2.Success);
                
                ArgStore.SetArg(apiKey);
                return result2.Result;
            }
        }

        /// <summary>
        /// Pairs a success flag with a result; InvalidResult carries a false flag and a default
        /// result.
        /// </summary>
        private class EvalResult<T>
        {
            private readonly T result;

            public T Result => result;

            public bool Success { get; }

            public EvalResult(T result)
            {
                this.result = result;
                Success = true;
            }

            public EvalResult(bool success, T result)
            {
                if (!success)
                {
                    this.result = default(T);
                }

                Success = success;
            }

            

            public static EvalResult<T> InvalidResult => new EvalResult<T>(false, default(T));
        }
    }
}
