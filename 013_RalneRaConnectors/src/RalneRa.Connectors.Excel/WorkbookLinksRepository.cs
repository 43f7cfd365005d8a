/*
 * Keeps per-table link data for the active workbook as one JSON document in that workbook's data
 * store. All reads and writes go through GetAll and SaveAll, which fetch the current store on each
 * call, so every change rewrites the whole dictionary. With no store available, reads give an
 * empty dictionary and saves do nothing. StoreChanged fires after each save and whenever the
 * active workbook changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Connectors
{
    public class WorkbookLinksRepository: IWorkbookLinksRepository
    {
        JsonSerializerSettings jsonSettings;
        private readonly WorkbookDataStoreGetter dataStoreGetter;
        private readonly string appName;
        private readonly IRalneRaLogger logger;

        private readonly Version CurrentRepositoryVersion = new Version(2, 0);

        internal WorkbookLinksRepository(WorkbookDataStoreGetter dataStoreGetter, string appName, KnownTypesList knownTypesList, IRalneRaLogger logger)
        {
            // Auto writes a type name only where the runtime type differs from the declared one,
            // and the binder resolves those names through knownTypesList; Replace makes
            // deserialization build fresh objects instead of filling ones created by constructors.
            this.jsonSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new ShortNameBinder(knownTypesList),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };

            this.dataStoreGetter = dataStoreGetter;
            this.appName = appName;
            this.logger = logger;

            // Switching workbooks changes what GetAll returns, so listeners are told to reload.
            dataStoreGetter.ActiveWorkbookChanged += DataStoreGetter_ActiveWorkbookChanged;
        }

        public event EventHandler StoreChanged;

        private void DataStoreGetter_ActiveWorkbookChanged(object sender, EventArgs e)
        {
            this.StoreChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool TryGetLink(string tableName, out LinkData query)
        {
            // Dictionary.TryGetValue throws on a null key, so null is answered as not found.
            if (tableName == null)
            {
                query = null;
                return false;
            }
            return this.GetAll().TryGetValue(tableName, out query);
        }

        /// <summary>
        /// Removing a name that is not stored still rewrites the file and raises StoreChanged.
        /// </summary>
        public void RemoveQuery(string tableName)
        {
            var entries = this.GetAll();
            entries.Remove(tableName);
            this.SaveAll(entries);
        }

        public void SetQuery(string tableName, LinkData query)
        {
            var entries = this.GetAll();
            // The indexer adds a new entry or overwrites an existing one.
            entries[tableName] = query;
            this.SaveAll(entries);
        }

        /// <summary>
        /// For an appName of "Sales" this yields Connections and Sales.json joined by the store's
        /// resolver.
        /// </summary>
        private string GetBindingsFileName(IPathResolver resolver) => resolver.CombinePath("Connections", appName + ".json");

        public void SaveAll(Dictionary<string, LinkData> data)
        {
            var dataStore = dataStoreGetter.Get();
            // Without a store the data is dropped and no event is raised.
            if (dataStore == null)
                return;
            var jsonTxt = JsonConvert.SerializeObject(new LinksRepositoryData(CurrentRepositoryVersion, data), jsonSettings);
            var bindingsFileName = GetBindingsFileName(dataStore.PathResolver);
            dataStore.Save(bindingsFileName, jsonTxt);
            this.StoreChanged?.Invoke(this, EventArgs.Empty);
        }

        // Reads the set of links from the store. Returns an empty one if none exist
        public Dictionary<string, LinkData> GetAll()
        {
            var dataStore = dataStoreGetter.Get();
            if (dataStore == null)
            {
                return new Dictionary<string, LinkData>();
            }
            var bindingsFileName = GetBindingsFileName(dataStore.PathResolver);
            if (dataStore.FileExists(bindingsFileName))
            {
                var data = JsonConvert.DeserializeObject<LinksRepositoryData>(dataStore.ReadAsString(bindingsFileName), jsonSettings);
                // Version equality counts components, so a stored "2.0.0" differs from 2.0 and
                // logs this warning, yet its links are still returned.
                if (data.Version != CurrentRepositoryVersion)
                {
                    logger.Warn($"Stored data was deserialized successfully but is version {data.Version} while the current version of the store is {CurrentRepositoryVersion}");
                }
                return data.Links;
            }
            return new Dictionary<string, LinkData>();
        }

        /// <summary>
        /// Get-only properties are filled through the constructor, whose parameter names match
        /// them.
        /// </summary>
        class LinksRepositoryData
        {
            public LinksRepositoryData(Version version, Dictionary<string, LinkData> links)
            {
                Version = version;
                Links = links;
            }

            [JsonConverter(typeof(VersionConverter))]
            public Version Version { get; }
            public Dictionary<string, LinkData> Links { get; }
        }

        public class VersionConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(Version);

            /// <summary>
            /// Expects a string token such as "2.0", which becomes Version(2, 0).
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) => new Version((string)reader.Value);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var version = (Version)value;
                // Writes the version as a plain string, which ReadJson parses back.
                serializer.Serialize(writer, version.ToString());
            }
        }
    }

}
