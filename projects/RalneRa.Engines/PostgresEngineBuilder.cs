using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public class PostgresEngineBuilder : EngineBuilderBase<PostgresEngine>
    {
        public PostgresEngineBuilder(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy) : base(
            connectionStrings, credentialsResolutionStrategy)
        {
        }

        protected override string ConnectionStringGroup => "Postgres";

        protected override async Task<PostgresEngine> TryConnectAsync(string connectionString, CancellationToken cancellationToken)
        {
            var engine = new PostgresEngine(connectionString) { IncludeHiddenColumns = IncludeHiddenColumns };

            await engine.ConnectAsync(cancellationToken);
            return engine;
        }
    }
}
