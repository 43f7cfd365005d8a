/*
 * Sets up the general request manager for Google APIs. It uses a throttled, logging HttpClient
 * capped at a given number of concurrent requests, a dialog prompter that accepts only strings
 * shaped like a Google API key, and extra response checks for Google's key errors.
 */
namespace RalneRa.Apps.Http
{
    using System.Net.Http;
    using RalneRa.Apps.Contract;
    using System;
    using System.Net;
    using System.Text.RegularExpressions;

    public class GoogleHttpRequestManager : HttpRequestManager
    {
        /// <summary>
        /// AIza followed by 35 letters, digits, hyphens or underscores. IsMatch is unanchored, so a
        /// longer string containing this pattern also passes.
        /// </summary>
        const string googleApiKeyPattern = @"AIza[0-9A-Za-z\-_]{35}";

        public GoogleHttpRequestManager(IDialogServiceExt dialogService, string xamlFileName, IArgStore<string> argStore, int maxConcurrentRequests = 20, IRalneRaLogger logger = null) 
            : base(CreateHttpClient(maxConcurrentRequests, logger), new XamlApiKeyPrompter(dialogService, xamlFileName, apiKey => Regex.IsMatch(apiKey ?? "", googleApiKeyPattern)), argStore, logger) { }

        /// <summary>
        /// One limit caps both the handler's connections per server and the throttling semaphore.
        /// Logging is added last, so it is the outermost handler.
        /// </summary>
        private static HttpClient CreateHttpClient(int maxConcurrentRequests, IRalneRaLogger logger) => new HttpClient(new HttpClientHandler
        {
            MaxConnectionsPerServer = maxConcurrentRequests
        }
        .AddThrottling(maxConcurrentRequests, logger)
        .AddLogging(logger));

        protected override bool IsInvalidKeyResponse(HttpResponseMessage response, string message)
        {
            // Besides the base 401 and 403 cases, a 400 whose body mentions API_KEY_INVALID counts
            // as a bad key, as does any status whose body mentions REQUEST_DENIED.
            return
                base.IsInvalidKeyResponse(response, message)
                    || (response.StatusCode == HttpStatusCode.BadRequest && message.Contains("API_KEY_INVALID"))
                    || message.Contains("REQUEST_DENIED");
        }
    }
}
