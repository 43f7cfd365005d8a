/*
 * Obtains an OAuth authorization code by listening on the redirect URI with HttpListener, opening
 * the authorization URL in the default browser and waiting for one redirect request. The request's
 * state must equal the expected value and must carry a code; otherwise an
 * UnauthorizedAccessException is thrown. Once waiting begins, the listener is stopped whether the
 * code is returned or an exception escapes.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using RalneRa.Tools;

namespace RalneRa.Authentication
{
    public class DefaultBrowserOAuthAccessCodeStrategy : IOAuthAccessCodeStrategy
    {
        public async Task<string> GetAccessCodeAsync(string authRequestUri, string redirectUri, string state, CancellationToken cancellationToken)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"{redirectUri.TrimEnd('/')}/");

            // The listener starts before the browser opens so that the redirect cannot arrive
            // before anything is listening.
            listener.Start();

            Process.Start(new ProcessStartInfo(authRequestUri) { UseShellExecute = true });

            try
            {
                var context = await listener.GetContextAsync().CancelOn(cancellationToken);
                var request = context.Request;

                if (request.QueryString.Get("state") != state)
                    throw new UnauthorizedAccessException("State mismatch. Possible CSRF attack.");

                var authCode = request.QueryString.Get("code");

                if (authCode != null)
                {
                    await ReturnSuccessHtml(context, request);
                }
                else
                {
                    throw new UnauthorizedAccessException("Auth failed!");
                }

                context.Response.Close();

                return authCode;
            }
            finally
            {
                listener.Stop();
            }
        }

        private static async Task ReturnSuccessHtml(HttpListenerContext context, HttpListenerRequest request)
        {
            string title = "Datalinks authorized successfully";
            var html = "<!DOCTYPE html>\r\n    <html>\r\n    <head>\r\n        <title>OAuth Success</title>\r\n    </head>\r\n    <body>\r\n        <h1>" + HttpUtility.HtmlEncode(title) + "</h1>\r\n        <p>You can now close this browser window or tab and return to Excel to continue setting up your DataLinks connections.</p>\r\n    </body>\r\n    </html>";

            // ContentLength64 is set from the UTF-8 byte count, not from the string length.
            var buffer = Encoding.UTF8.GetBytes(html);
            context.Response.ContentType = "text/html";
            context.Response.ContentLength64 = buffer.Length;

            await context.Response.OutputStream.WriteAsync(buffer, 0, buffer.Length);
            await context.Response.OutputStream.FlushAsync();
        }
    }
}
