using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public class OdbcEngineBuilder : EngineBuilderBase<OdbcEngine>
    {
        public OdbcEngineBuilder(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy) : base(
            connectionStrings, credentialsResolutionStrategy)
        {
        }

        protected override string ConnectionStringGroup => "ODBC";

        protected override async Task<OdbcEngine> TryConnectAsync(string connectionString, CancellationToken cancellationToken)
        {
            var engine = new OdbcEngine(connectionString) { IncludeHiddenColumns = IncludeHiddenColumns };

            await engine.ConnectAsync(cancellationToken);
            return engine;
        }
    }
}
