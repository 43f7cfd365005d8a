/*
 * Keeps a per-workbook map from table names to query definitions as a JSON file under
 * "Connections", named after the project configuration. Each read or write asks the getter for the
 * current data store, so a workbook switch changes which file is used; the switch is passed on as
 * StoreChanged. With no store, reads give an empty map and saves do nothing. SetQuery reads the
 * whole map, replaces one entry and writes it all back. Polymorphic query types are written with
 * short type names that a binder resolves from the query types given at construction.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Connectors
{
    public class WorkbookQueryRepository
    {
        /// <summary>
        /// Writes only a type's short Name with no assembly, and on read resolves names only from
        /// its table, throwing for any it does not know.
        /// </summary>
        private class ShortNameBinder : ISerializationBinder
        {
            public Dictionary<string, Type> KnownTypes { get; set; } = new Dictionary<string, Type>();

            public ShortNameBinder(IEnumerable<Type> knownTypes)
            {
                KnownTypes = knownTypes.ToDictionary(t => t.Name, t => t);
            }

            public Type BindToType(string assemblyName, string typeName)
            {
                if (KnownTypes.TryGetValue(typeName, out Type laType) == true) return laType;
                throw new InvalidOperationException("Unknown type: " + typeName);
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                string laName = serializedType.Name;
                if (KnownTypes.ContainsKey(laName) == true && KnownTypes[laName] != serializedType)
                    throw new InvalidOperationException("Duplicate short name detected: " + laName);
                // Recording each written type lets this repository read back a type it has
                // written, even if that type was not in the initial list.
                KnownTypes[laName] = serializedType;
                assemblyName = null;
                typeName = laName;
            }
        }

        private JsonSerializerSettings serializerSettings;
        private readonly WorkbookDataStoreGetter dataStoreGetter;
        private readonly ProjectConfiguration configuration;
        public event EventHandler Saved;

        public WorkbookQueryRepository(WorkbookDataStoreGetter dataStoreGetter, ProjectConfiguration configuration, IEnumerable<Type> queryTypes)
        {
            this.dataStoreGetter = dataStoreGetter;
            this.configuration = configuration;
            // With Auto, a type name is written only where the runtime type differs from the
            // declared one, as for concrete queries stored under IQueryDefinition values.
            serializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new ShortNameBinder(queryTypes)
            };
            dataStoreGetter.ActiveWorkbookChanged += DataStoreGetter_ActiveWorkbookChanged;
        }

        public event EventHandler StoreChanged;

        private void DataStoreGetter_ActiveWorkbookChanged(object sender, EventArgs e)
        {
            StoreChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool TryGetQuery(string tableName, out IQueryDefinition query)
        {
            // Dictionary.TryGetValue throws on a null key, so a null name is answered as "not
            // found" here.
            if (tableName == null)
            {
                query = null;
                return false;
            }
            return GetAll().TryGetValue(tableName, out query);
        }

        public void SetQuery(string tableName, IQueryDefinition query)
        {
            var all = GetAll();
            all[tableName] = query;
            SaveAll(all);
        }
        
        /// <summary>
        /// For a configuration named "Sales", the path is "Sales.json" combined with "Connections"
        /// by the store's resolver.
        /// </summary>
        private string GetBindingsFileName(IPathResolver resolver) => resolver.CombinePath("Connections", configuration.Name + ".json"); 

        public Dictionary<string, IQueryDefinition> GetAll()
        {
            var dataStore = dataStoreGetter.Get();
            if (dataStore == null)
                return new Dictionary<string, IQueryDefinition>();

            var fileName = GetBindingsFileName(dataStore.PathResolver);
            if (dataStore.FileExists(fileName))
            {
                string json = dataStore.ReadAsString(fileName);
                return JsonConvert.DeserializeObject<Dictionary<string, IQueryDefinition>>(json, serializerSettings);
            }
            return new Dictionary<string, IQueryDefinition>();
        }

        public void SaveAll(Dictionary<string, IQueryDefinition> data)
        {
            var dataStore = dataStoreGetter.Get();
            if (dataStore == null)
                return;
            string json = JsonConvert.SerializeObject(data, serializerSettings);

            var fileName = GetBindingsFileName(dataStore.PathResolver);
            dataStore.Save(fileName, json);
            // Saved is raised only after the store has written the file, never on the early return
            // when no store exists.
            Saved?.Invoke(this, EventArgs.Empty);
        }
    }
}
