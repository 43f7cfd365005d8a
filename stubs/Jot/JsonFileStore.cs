// Stand-in for the Jot library (not served here): a store keeping each tracked object's values in "{id}.json" in a folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Jot.Storage
{
    public class JsonFileStore : IStore
    {
        private string FolderPath { get; }

        public JsonFileStore(string folderPath)
        {
            FolderPath = folderPath;
        }

        private string GetPath(string id)
        {
            var name = string.Concat(id.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
            return Path.Combine(FolderPath, name + ".json");
        }

        public IDictionary<string, object> GetData(string id)
        {
            var path = GetPath(id);
            if (!File.Exists(path))
                return new Dictionary<string, object>();
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>();
        }

        public void SetData(string id, IDictionary<string, object> values)
        {
            Directory.CreateDirectory(FolderPath);
            File.WriteAllText(GetPath(id), JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public void ClearData(string id)
        {
            File.Delete(GetPath(id));
        }

        public void ClearAll()
        {
            if (Directory.Exists(FolderPath))
                Directory.GetFiles(FolderPath, "*.json").ToList().ForEach(File.Delete);
        }

        public IEnumerable<string> ListIds()
        {
            return Directory.Exists(FolderPath)
                ? Directory.GetFiles(FolderPath, "*.json").Select(Path.GetFileNameWithoutExtension).ToList()
                : new List<string>();
        }
    }
}
