using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Connectors;
using RalneRa.Connectors.UI.VM;
using RalneRa.Data;
using RalneRa.Tools;
using Unity;

namespace RalneRa.Tests.Connectors
{
    // A small connector app, as a user writes one on RalneRa.Connectors: a remote "Notes" over an in-memory notes service whose
    // tables have an "Id" column that the service fills, reached with an account's API key. The test assembly is its app
    // assembly (its project.config is embedded in it).
    public class NotesConnectorApp : ConnectorApp
    {
        public NotesConnectorApp(IAppHost host) : base(host)
        {
        }

        public static NotesService Service { get; set; }

        internal T Resolve<T>() => Container.Resolve<T>();

        protected override IRemoteUIServiceLocator CreateRemoteUIServiceLocator(IUnityContainer container) =>
            new NotesRemoteUI(container.Resolve<IDialogService>());

        protected override RemotesList CreateProvidersList() => new NotesRemotes(Service);
    }

    // The data context the app's VBA event handlers are bound through; events not found in it come from VBA.
    public class NotesData : AdHocDataContext
    {
        public override Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken) =>
            Task.FromResult<IEventNotifier2>(null);
    }

    public class NotesService
    {
        public string ApiKey { get; set; } = "key-1";
        public Dictionary<string, NotesTable> Tables { get; } = new Dictionary<string, NotesTable>();

        public NotesTable Open(string apiKey, string table)
        {
            if (apiKey != ApiKey)
                throw new UnauthorizedAccessException("Invalid API key");
            return Tables[table];
        }
    }

    public class NotesTable
    {
        private int nextId = 1;

        public NotesTable(string name, params string[] columns)
        {
            Name = name;
            Columns = new[] { "Id" }.Concat(columns).ToList();
        }

        public string Name { get; }
        public List<string> Columns { get; }
        public List<object[]> Rows { get; } = new List<object[]>();

        public NotesTable Add(params object[] values)
        {
            Rows.Add(new object[] { nextId++ }.Concat(values).ToArray());
            return this;
        }

        public object Get(int id, string column) => Rows.Single(r => Convert.ToInt32(r[0]) == id)[Columns.IndexOf(column)];

        public void Set(int id, string column, object value) => Rows.Single(r => Convert.ToInt32(r[0]) == id)[Columns.IndexOf(column)] = value;

        internal int NextId() => nextId++;
    }

    public class NotesConnectionSettings : IConnectionSettings
    {
        public string Account { get; set; }

        public override bool Equals(object obj) => obj is NotesConnectionSettings other && other.Account == Account;

        public override int GetHashCode() => Account?.GetHashCode() ?? 0;

        public override string ToString() => Account;
    }

    public class NotesQueryInfo : IQueryInfo
    {
        public string Table { get; set; }
        public string DisplayString => Table;
        public string DisplayStringLong => "Notes table " + Table;
    }

    public class NotesCredentials : IConnectionCredentials
    {
        public NotesCredentials(string apiKey)
        {
            ApiKey = apiKey;
        }

        public string ApiKey { get; }
    }

    public class NotesRemotes : RemotesList
    {
        private readonly NotesService service;

        public NotesRemotes(NotesService service)
        {
            this.service = service;
        }

        protected override IEnumerable<Remote> CreateRemotes()
        {
            yield return new NotesRemote(service);
        }
    }

    public class NotesRemote : Remote
    {
        public NotesRemote(NotesService service)
        {
            Service = service;
        }

        public NotesService Service { get; }
        public override string LogoImageName => "notes.png";
        public override string Name => "Notes";
        public override IConnection NewBlankConnection() => new NotesConnection(this, new NotesConnectionSettings());
        public override IConnection LoadConnection(IConnectionSettings connectionInfo) => new NotesConnection(this, (NotesConnectionSettings)connectionInfo);
    }

    public class NotesConnection : IConnection
    {
        private readonly NotesRemote remote;

        public NotesConnection(NotesRemote remote, NotesConnectionSettings settings)
        {
            this.remote = remote;
            Parameters = settings;
        }

        public Remote Remote => remote;
        public IConnectionSettings Parameters { get; }
        private string Account => ((NotesConnectionSettings)Parameters).Account;

        public bool SaveCredentials(ICredentialsDataStore credentialsStore, IConnectionCredentials credentials)
        {
            credentialsStore.SaveCredentials(Account, Encoding.UTF8.GetBytes(((NotesCredentials)credentials).ApiKey));
            return true;
        }

        public Task<Option<IConnectionCredentials>> LoadCredentialsAsync(ICredentialsDataStore credentialsStore) =>
            Task.FromResult(credentialsStore.TryRead(Account, out var bytes) ? new NotesCredentials(Encoding.UTF8.GetString(bytes)) : (Option<IConnectionCredentials>)None.Value);

        public bool IsAuthError(Exception exception) => exception is UnauthorizedAccessException;

        public Task<IQuery> CreateTableAsync(ITabular data, IConnectionCredentials credentials, IProgressObserver progressObserver)
        {
            if (((NotesCredentials)credentials).ApiKey != remote.Service.ApiKey)
                throw new UnauthorizedAccessException("Invalid API key");
            remote.Service.Tables[data.Name] = new NotesTable(data.Name, data.Columns.Where(c => !c.IsHidden).Select(c => c.Name).ToArray());
            return Task.FromResult<IQuery>(new NotesQuery(this, new NotesQueryInfo { Table = data.Name }));
        }

        public IQuery CreateQuery(IQueryInfo queryInfo) => new NotesQuery(this, (NotesQueryInfo)queryInfo);

        internal NotesTable Open(IConnectionCredentials credentials, string table) => remote.Service.Open(((NotesCredentials)credentials).ApiKey, table);
    }

    public class NotesQuery : IQuery
    {
        private readonly NotesConnection connection;
        private readonly NotesQueryInfo info;

        public NotesQuery(NotesConnection connection, NotesQueryInfo info)
        {
            this.connection = connection;
            this.info = info;
        }

        public string IdColumnName => "Id";
        public IQueryInfo Parameters => info;
        public IConnection Connection => connection;
        public bool RequiresCredentialsToNavigate => false;

        public Task<ITabular> GetDataAsync(IConnectionCredentials credentials, IProgressObserver progressObserver) =>
            Task.FromResult<ITabular>(new NotesTabular(connection.Open(credentials, info.Table)));

        public void FormatLocalTable(ILocalTabular localTabular, ITabular remoteTabular, bool isNew)
        {
        }

        public bool CanNavigateToSource() => false;

        public Task NavigateToAsync(IConnectionCredentials connectionCredentials, IProgressObserver progressObserver) => throw new NotSupportedException();

        public override string ToString() => info.Table;
    }

    // A table of the notes service as the connector reads it; saving sends its rows back, the service numbers new ones.
    public class NotesTabular : TabularFromArrayStorage
    {
        private readonly NotesTable table;

        public NotesTabular(NotesTable table)
        {
            this.table = table;
        }

        public override string Name => table.Name;

        protected override ColumnsCollection<IPayloadColumn> CreateColumns() =>
            new ColumnsCollection<IPayloadColumn>(table.Columns.Select((c, i) => new ArrayStorageColumn(this, c, i, typeof(object))));

        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver) => Task.FromResult(CreateColumns());

        protected override IEnumerable<IArrayRowStorage> GetData()
        {
            var data = new object[table.Rows.Count, table.Columns.Count];
            for (int i = 0; i < table.Rows.Count; i++)
                for (int j = 0; j < table.Columns.Count; j++)
                    data[i, j] = table.Rows[i][j];
            return Enumerable.Range(0, table.Rows.Count).Select(i => new Array2DRowStorage(data, i)).ToList();
        }

        protected override Task<IEnumerable<IArrayRowStorage>> GetDataAsync(IProgressObserver progressObserver) => Task.FromResult(GetData());

        protected override void DoSaveChanges(ITabularDiff diff)
        {
            Rows.Where(r => r[0] == null).ToList().ForEach(r => r[0] = table.NextId());
            table.Rows.Clear();
            table.Rows.AddRange(Rows.Select(r => Enumerable.Range(0, table.Columns.Count).Select(j => r[j]).ToArray()));
        }

        protected override Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress)
        {
            DoSaveChanges(tabularDiff);
            return Task.CompletedTask;
        }
    }

    // Asks for the account and API key through the host's credentials prompt.
    public class NotesRemoteUI : IRemoteUIService, IRemoteUIServiceLocator
    {
        private readonly IDialogService dialogService;

        public NotesRemoteUI(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public string TableConceptName => "notes table";

        public IRemoteUIService Get(Remote remote) => this;

        public Task<IEnumerable<QueryVM>> GetQueryCatalogAsync(IConnection connection, IConnectionCredentials connectionCredentials, IProgressObserver progressObserver) =>
            throw new NotSupportedException("the catalog is chosen in a WPF dialog");

        public bool EditConnection(IConnection connection, out IConnectionCredentials credentials)
        {
            var answer = dialogService.PromptForCredentials("Notes account and API key", null);
            ((NotesConnectionSettings)connection.Parameters).Account = answer?.Username;
            credentials = answer == null ? null : new NotesCredentials(answer.Password);
            return answer != null;
        }

        public bool PromptForCredentials(IConnection connection, out IConnectionCredentials credentials)
        {
            var answer = dialogService.PromptForCredentials("Notes API key for " + connection.Parameters, connection.Parameters.ToString());
            credentials = answer == null ? null : new NotesCredentials(answer.Password);
            return answer != null;
        }
    }
}
