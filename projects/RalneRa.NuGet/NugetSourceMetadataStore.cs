using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace RalneRa.NuGet
{
    public class NugetSourceMetadataStore
    {
        private readonly string path;

        public NugetSourceMetadataStore(string settingsFilePath)
        {
            path = Path.ChangeExtension(settingsFilePath, ".feeds.json");
        }

        public FeedTypes GetFeedType(string sourceName)
        {
            return Load().TryGetValue(sourceName, out var feedType) ? feedType : FeedTypes.PackagesAndExtensions;
        }

        public void SetFeedType(string sourceName, FeedTypes feedType)
        {
            var feedTypes = Load();
            feedTypes[sourceName] = feedType;
            File.WriteAllText(path, JsonConvert.SerializeObject(feedTypes));
        }

        private Dictionary<string, FeedTypes> Load()
        {
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, FeedTypes>>(File.ReadAllText(path))
                : new Dictionary<string, FeedTypes>();
        }
    }
}
