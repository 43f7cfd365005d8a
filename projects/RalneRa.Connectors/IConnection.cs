using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Connectors
{
    /// <summary>
    /// A connection to one remote data source (an account, a server, a base...), created by its <see cref="Connectors.Remote"/>.
    /// </summary>
    public interface IConnection
    {
        Remote Remote { get; }
        IConnectionSettings Parameters { get; }

        bool SaveCredentials(ICredentialsDataStore credentialsStore, IConnectionCredentials credentials);
        Task<Option<IConnectionCredentials>> LoadCredentialsAsync(ICredentialsDataStore credentialsStore);
        bool IsAuthError(Exception exception);

        Task<IQuery> CreateTableAsync(ITabular data, IConnectionCredentials credentials, IProgressObserver progressObserver);
        IQuery CreateQuery(IQueryInfo queryInfo);
    }

    /// <summary>
    /// What identifies a connection; stored (as JSON) with the recent connections and the workbook's links.
    /// </summary>
    public interface IConnectionSettings
    {
    }

    public interface IConnectionCredentials
    {
    }

    public interface ICredentialsDataStore
    {
        IEnumerable<string> GetStoredCredentialIds();
        bool RemoveCredentials(string id);
        void SaveCredentials(string id, byte[] data);
        bool TryRead(string id, out byte[] bytes);
    }

    public interface IConnectionStore
    {
        void Add(IConnection connection);
        IEnumerable<IConnection> GetAll();
        void Remove(IConnection connection);
    }
}
