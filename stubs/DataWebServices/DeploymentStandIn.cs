// Stand-in for the Torbenex deployment (releases) web service, which can't be reached here; it is not the licensing service
// (the licence server stand-in refuses everything). The products' releases are kept in memory: GET api/releases/{productId}
// lists a product's releases, newest first (drafts only with includeDrafts=true), .../latest answers the newest, and each
// release's installer and Markdown release notes are downloaded from the URLs its listing gives.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DataWebServices
{
    public sealed class DeploymentStandIn : LoopbackService
    {
        private readonly List<JObject> releases = new List<JObject>();
        private readonly Dictionary<string, byte[]> downloads = new Dictionary<string, byte[]>();

        /// <summary>Publishes a release of the product whose one file, of kind "Full", is the installer.</summary>
        public void AddRelease(Guid productId, string version, bool draft, string whatsNew, string installerName, byte[] installer, string releaseNotesMarkdown)
        {
            var id = Guid.NewGuid();
            lock (releases)
            {
                downloads[$"/notes/{id}.md"] = Encoding.UTF8.GetBytes(releaseNotesMarkdown);
                downloads[$"/files/{id}/{installerName}"] = installer;
                releases.Add(new JObject
                {
                    ["Id"] = id, ["ProductId"] = productId, ["CreatedOn"] = DateTimeOffset.Now, ["Version"] = version, ["Draft"] = draft, ["WhatsNew"] = whatsNew,
                    ["ReleaseNotesMdUrl"] = $"{Url}notes/{id}.md",
                    ["Files"] = new JArray(new JObject { ["Id"] = Guid.NewGuid(), ["FileName"] = "Full", ["Size"] = installer.Length, ["DownloadUrl"] = $"{Url}files/{id}/{installerName}" }),
                });
            }
        }

        protected override (HttpStatusCode status, JToken body) Handle(string method, string path, NameValueCollection query, string body)
        {
            lock (releases)
            {
                if (downloads.TryGetValue(path, out var content))
                    return (HttpStatusCode.OK, new JValue(content));
                var segments = path.Trim('/').Split('/');
                if (segments.Length < 3 || segments[0] != "api" || segments[1] != "releases")
                    return (HttpStatusCode.NotFound, new JObject { ["error"] = $"Unknown request {method} {path}" });
                var listed = releases.Where(r => (string)r["ProductId"] == segments[2] && (!(bool)r["Draft"] || query["includeDrafts"]?.ToLowerInvariant() == "true"))
                    .OrderByDescending(r => new Version((string)r["Version"])).ToList();
                return (HttpStatusCode.OK, segments.ElementAtOrDefault(3) == "latest" ? (JToken)listed.FirstOrDefault() ?? JValue.CreateNull() : new JArray(listed));
            }
        }
    }
}
