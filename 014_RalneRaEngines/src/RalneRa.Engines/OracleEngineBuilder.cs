/*
 * Builds OracleEngine instances for the "Oracle" connection-string group, using the base class's
 * connection strings and credential strategy.
 */
using RalneRa.Authentication;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Engines
{
    public class OracleEngineBuilder: EngineBuilderBase<OracleEngine>
    {
        public OracleEngineBuilder(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy) : base(
            connectionStrings, credentialsResolutionStrategy)
        {
        }

        protected override string ConnectionStringGroup { get { return "Oracle"; } }

        protected override async Task<OracleEngine> TryConnectAsync(string connectionString, CancellationToken cancellationToken)
        {
            // Copies the builder's IncludeHiddenColumns setting into the engine, then awaits
            // ConnectAsync; a failure propagates and no engine is returned.
            var engine = new OracleEngine(connectionString) { IncludeHiddenColumns = IncludeHiddenColumns };

            await engine.ConnectAsync(cancellationToken);
            return engine;
        }
    }
}
