/*
 * Runs a query that each subclass defines through a script engine assembled anew on every call.
 * Subclasses supply the connection name, the hidden-column flag, the query text and the table
 * filter string. ExecuteQueryAsync builds the engine, binds it to a filtered view of the data
 * context, sets the parameters, executes the query and disposes the bound engine.
 */
namespace RalneRa.Apps
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Jot;

    using RalneRa.Engines;
    using RalneRa.Data;

    public abstract class ScriptComponentBase : ComponentBase
    {
        private IEngineBuilder engineBuilder;
        private IDataContext dataContext;


        public abstract string ConnectionName { get; }
        public abstract bool IncludeHiddenColmns { get; }
        public abstract string Query { get; }
        public abstract string TablesFilterString { get; }

        // Constructor
        public ScriptComponentBase(
            IEngineBuilder engineBuilder,
            IDataContext dataContext)
        {
            this.engineBuilder = engineBuilder;
            this.dataContext = dataContext;
        }

        /// <summary>
        /// Runs the script's query on a new connection, with the data context's tables that the filter lets through and the given
        /// parameters; its output blocks write to the data context.
        /// </summary>
        protected async Task<ITabular> ExecuteQueryAsync(params IVariable[] parameters)
        {
            // Every step passes CancellationToken.None, so a running query cannot be cancelled
            // from here.
            var engine = await engineBuilder.WithConnectionStringName(ConnectionName).WithIncludeHiddenColumns(IncludeHiddenColmns).BuildAsync(CancellationToken.None);
            var context = new FilteredDataContext(dataContext, new TablesFilter(TablesFilterString).IsIncluded);
            // Output blocks write to the unfiltered data context, so they can write tables that
            // the filter hides from the query.
            using (var boundEngine = new ContextBoundEngine(new PreprocessorEngine(engine, (t, n, o) => dataContext.WriteAsync(t, n, o, CancellationToken.None)), context))
            {
                await boundEngine.BindAsync(CancellationToken.None);
                // Parameters are set in array order after binding; an empty array sets none.
                parameters.ToList().ForEach(boundEngine.SetVariable);
                return await boundEngine.ExecuteAsync(Query, CancellationToken.None);
            }
        }
    }
}
