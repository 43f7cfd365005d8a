/*
 * Stores a map from table name to a query of type T as one JSON file per project in a workbook
 * data store. Each read and write gets the store afresh from the getter. SetQuery reads the whole
 * map, replaces one entry, writes everything back, and then raises Saved.
 */
using Newtonsoft.Json;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using System;
using System.Collections.Generic;

namespace RalneRa.Connectors
{
    public class QueryRepository<T>
    {
        private readonly WorkbookDataStoreGetter dataStoreGetter;
        private readonly ProjectConfiguration configuration;

        public event EventHandler Saved;

        public QueryRepository(WorkbookDataStoreGetter dataStoreGetter, ProjectConfiguration configuration)
        {
            this.dataStoreGetter = dataStoreGetter;
            this.configuration = configuration;
        }

        public bool TryGetQuery(string tableName, out T query)
        {
            // A null name returns false without touching the store, since a Dictionary lookup with
            // a null key would throw.
            if(tableName is null) { query = default(T); return false; }
            return ReadFromFile().TryGetValue(tableName, out query);
        }

        public void SetQuery(string tableName, T query)
        {
            var data = ReadFromFile();
            // The indexer adds a new name or overwrites an existing one, so duplicates never
            // throw.
            data[tableName] = query;
            WriteToFile(data);
        }

        private string GetBindingsFileName(IPathResolver resolver)
        {
            // For a configuration named "Sales", the store's resolver joins "Connections" and
            // "Sales.json".
            return resolver.CombinePath("Connections", this.configuration.Name + ".json");
        }

        private Dictionary<string, T> ReadFromFile()
        {
            IDataStore dataStore = dataStoreGetter.Get();
            var bindingsFileName = GetBindingsFileName(dataStore.PathResolver);
            if (dataStore.FileExists(bindingsFileName))
            {
                return (Dictionary<string, T>)JsonConvert.DeserializeObject<Dictionary<string, T>>(dataStore.ReadAsString(bindingsFileName));
            }
            // A missing file yields an empty map, so the first SetQuery creates the file.
            return new Dictionary<string, T>();
        }

        public void WriteToFile(Dictionary<string, T> data)
        {
            var dataStore = dataStoreGetter.Get();
            var json = JsonConvert.SerializeObject(data);

            var bindingsFileName = GetBindingsFileName(dataStore.PathResolver);
            dataStore.Save(bindingsFileName, json);
            // Saved is raised only after Save returns, so a failing Save raises no event.
            Saved?.Invoke(this, EventArgs.Empty);
        }
    }
}
