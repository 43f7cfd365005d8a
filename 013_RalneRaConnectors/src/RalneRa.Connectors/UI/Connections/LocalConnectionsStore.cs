/*
 * Keeps the list of recent connections as a set of remote-name and settings pairs, persisted as
 * JSON in the data store. The set is read from the file on first use, and Add and Remove each
 * change it and then rewrite the whole file. Settings objects are written with short type names
 * through ShortNameBinder. GetAll turns each stored pair back into a live connection by asking the
 * named remote to load its settings.
 */
namespace RalneRa.Connectors
{
    using Newtonsoft.Json;
    using RalneRa.Apps.Contract;
    using RalneRa.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    class LocalConnectionsStore : IConnectionStore
    {
        private readonly RemotesList remotesList;
        private readonly IDataStore dataStore;
        private readonly IRalneRaLogger logger;
        private JsonSerializerSettings jsonSettings;
        private Lazy<HashSet<ConnectionData>> connectionDatas;
        private string recentConnectionsFileName = "recent_connections.json";

        public LocalConnectionsStore(RemotesList remotesList, KnownTypesList knownTypesList, IDataStore dataStore, IRalneRaLogger logger)
        {
            this.remotesList = remotesList;
            this.dataStore = dataStore;
            this.logger = logger;

            // Auto type handling writes a type name only where the runtime type differs from the
            // declared one, such as the IConnectionSettings property; Replace makes
            // deserialization build fresh collections instead of adding to ones a constructor
            // created.
            jsonSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new ShortNameBinder(knownTypesList),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };

            // Any read or parse failure is logged and yields an empty set, so a corrupt file costs
            // the stored history but does not stop the store from working; the next save
            // overwrites the file.
            connectionDatas = new Lazy<HashSet<ConnectionData>>(() =>
            {
                if (dataStore.FileExists(recentConnectionsFileName))
                {
                    try
                    {
                        var storedData = dataStore.ReadAsString(recentConnectionsFileName);
                        return JsonConvert.DeserializeObject<HashSet<ConnectionData>>(storedData, jsonSettings);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Failed to deserialize recent connections list! Continuing without stored connections.", ex);
                    }
                }
                return new HashSet<ConnectionData>();
            });

        }

        public void Add(IConnection connection)
        {
            // Adding a pair that is already present leaves the set unchanged, because equality
            // compares the remote name and the settings; the file is rewritten anyway.
            connectionDatas.Value.Add(new ConnectionData(connection));
            SaveFile();
        }

        /// <summary>
        /// Enumeration is deferred, so each pass creates new connection objects; GetRemote throws
        /// if a stored remote name is no longer registered.
        /// </summary>
        public IEnumerable<IConnection> GetAll() => connectionDatas.Value.Select(InstantiateConnection);

        public void Remove(IConnection connection)
        {
            connectionDatas.Value.Remove(new ConnectionData(connection));
            SaveFile();
        }

        void SaveFile()
        {
            var serializedString = JsonConvert.SerializeObject(connectionDatas.Value, jsonSettings);
            dataStore.Save(recentConnectionsFileName, serializedString);
        }

        IConnection InstantiateConnection(ConnectionData source)
        {
            var remote = this.remotesList.GetRemote(source.RemoteName);
            return remote.LoadConnection(source.ConnectionSettings);
        }

        class ConnectionData
        {
            public ConnectionData(IConnection connection) : this(connection.Remote.Name, connection.Parameters)
            {
            }

            [JsonConstructor]
            public ConnectionData(string remoteName, IConnectionSettings connectionSettings)
            {
                RemoteName = remoteName;
                ConnectionSettings = connectionSettings;
            }

            public string RemoteName { get; }
            public IConnectionSettings ConnectionSettings { get; }

            public override bool Equals(object obj)
            {
                return obj is ConnectionData data &&
                       Equals(data.RemoteName, RemoteName) && Equals(data.ConnectionSettings, ConnectionSettings);
            }

            public override int GetHashCode()
            {
                return HashHelper.GetCompositeHashCode(GetType(), RemoteName, ConnectionSettings.GetHashCode());
            }
        }

    }
}
