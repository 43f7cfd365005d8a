/*
 * Stores Jot's per-id property dictionaries as JSON through an IDataStore: SetData serializes a
 * dictionary and saves it under the id, and GetData reads it back. TypeNameHandling.All writes
 * type names into the JSON so values return as their own types rather than generic JSON tokens.
 * Listing and clearing throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Jot.Storage;
using Newtonsoft.Json;
using RalneRa.Apps.Contract;

namespace RalneRa.Apps
{
    public class JotDataStore : IStore

    {
        private readonly IDataStore filesStore;

        static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
        {
            Formatting = Formatting.None,
            TypeNameHandling = TypeNameHandling.All
        };

        public JotDataStore(IDataStore filesStore)
        {
            this.filesStore = filesStore;
        }
        public void ClearAll()
        {
            throw new NotSupportedException();
        }

        public void ClearData(string id)
        {
            throw new NotSupportedException();
        }

        public IDictionary<string, object> GetData(string id)
        {
            if (this.filesStore.FileExists(id))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, object>>(this.filesStore.ReadAsString(id), jsonSettings);
            }

            // A missing file yields an empty dictionary, not null.
            return new Dictionary<string, object>();
        }

        public IEnumerable<string> ListIds()
        {
            throw new NotSupportedException();
        }

        public void SetData(string id, IDictionary<string, object> values)
        {
            var json = JsonConvert.SerializeObject(values, jsonSettings);
            this.filesStore.Save(id, json);
        }
    }
}
