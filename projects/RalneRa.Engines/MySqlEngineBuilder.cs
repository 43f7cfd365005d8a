using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public class MySqlEngineBuilder : EngineBuilderBase<MySqlEngine>
    {
        public MySqlEngineBuilder(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy) : base(
            connectionStrings, credentialsResolutionStrategy)
        {
        }

        protected override string ConnectionStringGroup => "MySQL";

        protected override async Task<MySqlEngine> TryConnectAsync(string connectionString, CancellationToken cancellationToken)
        {
            var engine = new MySqlEngine(connectionString) { IncludeHiddenColumns = IncludeHiddenColumns };

            await engine.ConnectAsync(cancellationToken);
            return engine;
        }
    }
}
