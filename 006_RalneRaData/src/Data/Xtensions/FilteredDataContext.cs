/*
 * Presents another data context through name filters: tables and variables appear only when their
 * names pass a predicate, and schema-change notifications from the wrapped context are re-raised
 * with the same filters applied. Relations, transactions, notifiers, initialization, refresh,
 * writes and disposal go straight to the wrapped context. The filters run on each enumeration of
 * Tables or Variables, so results follow the wrapped context's current contents.
 */
using RalneRa.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RalneRa.Tools;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data
{
    public class FilteredDataContext : IDataContext
    {
        public readonly IDataContext OriginalDataContext;
        private readonly Func<string, bool> tableFilter;
        private readonly Func<string, bool> variableFilter;

        /// <summary>
        /// Convenience constructor whose variable filter accepts every name, so only tables are
        /// filtered.
        /// </summary>
        public FilteredDataContext(IDataContext originalDataContext, Func<string, bool> tableFilter) : this(originalDataContext, tableFilter, x => true)
        {
        }

        public FilteredDataContext(IDataContext originalDataContext, Func<string, bool> tableFilter, Func<string, bool> variableFilter)
        {
            OriginalDataContext = originalDataContext;
            this.tableFilter = tableFilter;
            this.variableFilter = variableFilter;

            OriginalDataContext.SchemaChanged += OriginalDataContext_SchemaChanged;
        }

        private void OriginalDataContext_SchemaChanged(object sender, SchemaChangedEventArgs e)
        {
            SchemaChangedEventArgs args = new SchemaChangedEventArgs();

            // With a table filter n => n.StartsWith("s_"), added tables {s_a, b} arrive as {s_a}.
            e.AddedTables.Where(tableFilter).ForEach(t => args.AddedTables.Add(t));
            e.DeletedTables.Where(tableFilter).ForEach(t => args.DeletedTables.Add(t));


            e.AddedVariables.Where(variableFilter).ForEach(v => args.AddedVariables.Add(v));
            e.DeletedVariables.Where(variableFilter).ForEach(v => args.DeletedVariables.Add(v));


            // When every name was filtered out, no event is raised at all; the sender is this
            // wrapper, not the wrapped context.
            if (args.AddedTables.Count + args.AddedVariables.Count +
                args.DeletedTables.Count + args.DeletedVariables.Count > 0)
            {
                SchemaChanged?.Invoke(this, args);
            }
        }

        public string Name => OriginalDataContext.Name;

        public IEnumerable<ITabular> Tables => OriginalDataContext.Tables.Where(t => tableFilter.Invoke(t.Name));

        public IEnumerable<IVariable> Variables => OriginalDataContext.Variables.Where(v => variableFilter.Invoke(v.Name));

        /// <summary>
        /// Relations pass through unfiltered, so they can name tables that Tables hides.
        /// </summary>
        public IEnumerable<RelationInfo> Relations => OriginalDataContext.Relations;

        public event EventHandler<SchemaChangedEventArgs> SchemaChanged;
        public event EventHandler<DataChangedEventArgs> TableDataChanged;
        public event EventHandler<VariableChangedEventArgs> VariableChanged;
        /// <summary>
        /// Handlers are attached to the wrapped context itself, so they receive its sender rather
        /// than this wrapper.
        /// </summary>
        public event EventHandler Disconnected
        {
            add => OriginalDataContext.Disconnected += value;
            remove => OriginalDataContext.Disconnected -= value;
        }

        public Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            return OriginalDataContext.BeginTransactionAsync(cancellationToken);
        }

        /// <summary>
        /// The wrapper owns the wrapped context for disposal; anyone using OriginalDataContext
        /// shares that lifetime.
        /// </summary>
        public void Dispose()
        {
            OriginalDataContext.Dispose();
        }

        public Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken)
        {
            return OriginalDataContext.GetNotifierAsync(eventName, cancellationToken);
        }

        public Task EnsureInitializedAsync(CancellationToken cancellationToken)
        {
            return OriginalDataContext.EnsureInitializedAsync(cancellationToken);
        }

        public Task RefreshAsync(CancellationToken cancellationToken)
        {
            return OriginalDataContext.RefreshAsync(cancellationToken);
        }

        /// <summary>
        /// Writes are not checked against the table filter, so a name the filter rejects can still
        /// be written.
        /// </summary>
        public Task WriteAsync(ITabular data, string outputName, bool overwrite, CancellationToken cancellationToken)
        {
            return OriginalDataContext.WriteAsync(data, outputName, overwrite, cancellationToken);
        }
    }
}
