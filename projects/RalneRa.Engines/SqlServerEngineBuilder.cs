using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public class SqlServerEngineBuilder : EngineBuilderBase<SqlServerEngine>
    {
        public SqlServerEngineBuilder(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy) : base(
            connectionStrings, credentialsResolutionStrategy)
        {
        }

        protected override string ConnectionStringGroup => "SQLServer";

        protected override async Task<SqlServerEngine> TryConnectAsync(string connectionString, CancellationToken cancellationToken)
        {
            var engine = new SqlServerEngine(connectionString) { IncludeHiddenColumns = IncludeHiddenColumns };

            await engine.ConnectAsync(cancellationToken);
            return engine;
        }
    }
}
