/*
 * Keeps a table-name-to-query map for the active workbook as one JSON file, reading the whole file
 * on every lookup and rewriting it on every change. Each call asks the getter for the current data
 * store, so results follow whichever workbook is active. With no data store, reads give an empty
 * map and writes do nothing. A workbook switch is passed on as StoreChanged, and each completed
 * write raises Saved.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalneRa.Apps;
using RalneRa.Apps.Contract;

namespace RalneRa.Connectors
{
    /// <summary>
    /// Saves queries associated with a given project name next to the workbook.
    /// The queries are saved in the Connections directory of the workbook's data store with project name.json as the file name.
    /// </summary>
    public class WorkbookQueryRepository<T>
    {
        private readonly WorkbookDataStoreGetter dataStoreGetter;
        private readonly ProjectConfiguration configuration;

        public event EventHandler StoreChanged;

        public WorkbookQueryRepository(
            WorkbookDataStoreGetter dataStoreGetter,
            ProjectConfiguration configuration)
        {
            this.dataStoreGetter = dataStoreGetter;
            this.configuration = configuration;
            // Forwards the getter's workbook switches so listeners can reload their queries.
            dataStoreGetter.ActiveWorkbookChanged += DataStoreGetter_ActiveWorkbookChanged;
        }

        private void DataStoreGetter_ActiveWorkbookChanged(object sender, EventArgs e)
        {
            StoreChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool TryGetQuery(string tableName, out T query)
        {
            // Dictionary lookups throw on a null key, so a null name is treated as not found.
            if (tableName == null)
            {
                query = default;
                return false;
            }
            return GetAllQeueries().TryGetValue(tableName, out query);
        }

        public void SetQuery(string tableName, T query)
        {
            // Read-modify-write: an existing entry under the same name is replaced, and all other
            // entries are written back unchanged.
            var queries = GetAllQeueries();
            queries[tableName] = query;
            this.WriteToFile(queries);
        }

        private string GetBindingsFileName(IPathResolver resolver)
        {
            // For example, a project named Sales maps to Connections and Sales.json joined by the
            // store's resolver.
            return resolver.CombinePath("Connections", $"{configuration.Name}.json");
        }

        public Dictionary<string, T> GetAllQeueries()
        {
            var dataStore = dataStoreGetter.Get();
            if (dataStore == null) 
                return new Dictionary<string, T>();

            var file = GetBindingsFileName(dataStore.PathResolver);

            if (dataStore.FileExists(file))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, T>>(dataStore.ReadAsString(file));
            }
            else
            {
                return new Dictionary<string, T>();
            }
        }

        public event System.EventHandler Saved;

        public void WriteToFile(Dictionary<string, T> data)
        {
            var dataStore = dataStoreGetter.Get();
            if (dataStore == null)
                return;
            var json = JsonConvert.SerializeObject(data);
            var file = GetBindingsFileName(dataStore.PathResolver);

            dataStore.Save(file, json);
            // Raised only after Save returns.
            Saved?.Invoke(this, EventArgs.Empty);
        }
    }
}
