// Stand-in plumbing for the web services that can't be reached here (monday.com, AirTable, Google Sheets): an HTTP
// listener on a free loopback port that hands each request to the service and writes its JSON answer (or the bytes of a
// download, answered as a JValue of bytes).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataWebServices
{
    public abstract class LoopbackService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        protected LoopbackService()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        protected abstract (HttpStatusCode status, JToken body) Handle(string method, string path, NameValueCollection query, string body);

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
                }
                catch
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    body = reader.ReadToEnd();
                HttpStatusCode status;
                JToken answer;
                try
                {
                    (status, answer) = Handle(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, ctx.Request.QueryString, body);
                }
                catch (Exception e)
                {
                    (status, answer) = (HttpStatusCode.InternalServerError, new JObject { ["error"] = e.Message });
                }
                var download = answer.Type == JTokenType.Bytes;
                var bytes = download ? (byte[])((JValue)answer).Value : Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                ctx.Response.StatusCode = (int)status;
                ctx.Response.ContentType = download ? "application/octet-stream" : "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
