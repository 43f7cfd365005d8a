/*
 * Stores objects as JSON files, one per name, inside a folder and keeps an in-memory cache of
 * them. Reads check the cache first and go to disk only on a miss, caching what they load. Writes
 * go to disk first and then update the cache.
 */
namespace Torbenex.Client
{
    using System.Collections.Generic;
    using global::System.IO;
    using global::System.Threading.Tasks;

    using Newtonsoft.Json;

    public class LocalStorage<T> : ILocalStorage<T> where T : class
    {
        public string Folder { get; protected set; }

        /// <summary>
        /// Once a name is cached, later changes to its file on disk are never seen by this
        /// instance.
        /// </summary>
        private readonly Dictionary<string, T> _cache = new Dictionary<string, T>();

        public LocalStorage(string folder)
        {
            Folder = folder;

            // The folder is created at construction, so later writes need no directory check.
            if (!Directory.Exists(Folder))
            {
                Directory.CreateDirectory(Folder);
            }
        }

        public string GetFilePath(string contentId)
        {
            return Path.Combine(Folder, contentId);
        }

        public T Get(string name)
        {
            if (_cache.ContainsKey(name))
            {
                return _cache[name];
            }

            var path = GetFilePath(name);

            // A missing file returns null and is not cached, so a file created later is still
            // found.
            if (!System.IO.File.Exists(path))
            {
                return null;
            }

            var value = JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(path));
            _cache[name] = value;
            return value;
        }

        public void Set(string name, T value)
        {
            var json = JsonConvert.SerializeObject(value);
            // The cache is updated only after the write succeeds, so a failed write leaves the old
            // cached value in place.
            System.IO.File.WriteAllText(GetFilePath(name), json);
            _cache[name] = value;
        }

        public async Task<T> GetAsync(string name)
        {
            if (_cache.ContainsKey(name))
            {
                return _cache[name];
            }

            var path = GetFilePath(name);

            if (!File.Exists(path))
            {
                return null;
            }

            using (var reader = new StreamReader(path))
            {
                // The deserialized value is cached while the reader is still open; the file is
                // released when the using block ends.
                var value = JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());

                _cache[name] = value;
                return value;
            }
        }

        public Task SetAsync(string name, T value)
        {
            var json = JsonConvert.SerializeObject(value);
            // The write happens synchronously, and the method returns an already completed task.
            using (var sw = new StreamWriter(GetFilePath(name)))
            {
                sw.Write(json);
            }
            _cache[name] = value;
            return Task.CompletedTask;
        }
    }
}
