using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public class SnowflakeSqlEngineBuilder : EngineBuilderBase<SnowflakeEngine>
    {
        public SnowflakeSqlEngineBuilder(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy) : base(
            connectionStrings, credentialsResolutionStrategy)
        {
        }

        protected override string ConnectionStringGroup => "Snowflake";

        protected override async Task<SnowflakeEngine> TryConnectAsync(string connectionString, CancellationToken cancellationToken)
        {
            var engine = new SnowflakeEngine(connectionString) { IncludeHiddenColumns = IncludeHiddenColumns };

            await engine.ConnectAsync(cancellationToken);
            return engine;
        }
    }
}
