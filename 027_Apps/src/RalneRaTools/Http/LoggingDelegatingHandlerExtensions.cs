/*
 * Adds request and response tracing to an HttpClient handler chain. AddLogging wraps a handler in
 * LoggingDelegatingHandler and fills in default text formatters and an always-on switch, or
 * returns the handler unwrapped when no logger is given. For each request the handler checks the
 * switch, traces the formatted request, forwards it to the inner handler and traces the response.
 * It logs and rethrows any failure of the forwarded call.
 */
namespace RalneRa.Apps.Http
{
    using RalneRa.Apps.Contract;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    public static class LoggingDelegatingHandlerExtensions
    {
        public static HttpMessageHandler AddLogging(
            this HttpMessageHandler handler,
            IRalneRaLogger logger,
            Func<HttpRequestMessage, Task<string>> formatRequest = null,
            Func<HttpResponseMessage, Task<string>> formatResponse = null,
            Func<bool> isLoggingEnabledGetter = null)
        {
            if (logger == null) { return handler; }

            return new LoggingDelegatingHandler(logger,
                formatRequest ?? (async (r) =>
                {
                    // Reads the whole body as a string so it can be logged; a request with no
                    // content shows as <null>.
                    var body = r.Content == null ? "<null>" : await r.Content.ReadAsStringAsync();
                    return $"Sending HTTP {r.Method} request to {r.RequestUri}. Body = {body}";
                }),
                formatResponse ?? (async (r) =>
                {
                    var body = r.Content == null ? "<null>" : await r.Content.ReadAsStringAsync();
                    return $"HTTP response status code: {r.StatusCode}. Body = {body}";
                }),
                isLoggingEnabledGetter ?? (() => true))
            {
                // The wrapped handler becomes the next stage, so base.SendAsync in the logging
                // handler forwards to it.
                InnerHandler = handler
            };
        }

    }

    public class LoggingDelegatingHandler : DelegatingHandler
    {
        private readonly IRalneRaLogger logger;
        private readonly Func<HttpRequestMessage, Task<string>> formatRequest;
        private readonly Func<HttpResponseMessage, Task<string>> formatResponse;
        private readonly Func<bool> isLoggingEnabledGetter;

        public LoggingDelegatingHandler(IRalneRaLogger logger,
            Func<HttpRequestMessage, Task<string>> formatRequest,
            Func<HttpResponseMessage, Task<string>> formatResponse,
            Func<bool> isLoggingEnabledGetter)
        {
            this.logger = logger;
            this.formatRequest = formatRequest;
            this.formatResponse = formatResponse;
            this.isLoggingEnabledGetter = isLoggingEnabledGetter;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // The switch is read on every request, so logging can be toggled without rebuilding
            // the handler chain.
            if (isLoggingEnabledGetter())
            {
                // The request is formatted before the try block, so an exception from the request
                // formatter propagates without an error log entry.
                logger.Trace(await formatRequest(request));

                try
                {
                    var result = await base.SendAsync(request, cancellationToken);
                    logger.Trace(await formatResponse(result));
                    return result;
                }
                catch (Exception ex)
                {
                    // Logs the exception with only the method and URI of the request, then
                    // rethrows so that callers still see the failure.
                    logger.Error($"Http request failed. Error: {ex}, original request: {request.Method} {request.RequestUri}");
                    throw;
                }



            }
            else
            {
                return await base.SendAsync(request, cancellationToken);
            }
        }
    }
}
