using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public class SQLiteEngineBuilder : EngineBuilderBase<SQLiteEngine>
    {
        private const string MemoryConnectionStringName = "Memory";

        private readonly ConnectionStringsDictionary connectionStrings;

        public SQLiteEngineBuilder(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy) : base(
            connectionStrings, credentialsResolutionStrategy)
        {
            this.connectionStrings = connectionStrings;
        }

        protected override string ConnectionStringGroup => "SQLite";

        public override EngineBuilderBase<SQLiteEngine> WithConnectionStringName(string connectionStringName)
        {
            if (connectionStringName == MemoryConnectionStringName && connectionStrings.GetConnectionString(ConnectionStringGroup, connectionStringName, true) == null)
                return WithConnectionString("Data Source=:memory:");
            return base.WithConnectionStringName(connectionStringName);
        }

        protected override async Task<SQLiteEngine> TryConnectAsync(string connectionString, CancellationToken cancellationToken)
        {
            var engine = new SQLiteEngine(connectionString) { IncludeHiddenColumns = IncludeHiddenColumns };

            await engine.ConnectAsync(cancellationToken);
            return engine;
        }
    }
}
