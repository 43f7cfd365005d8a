/*
 * An in-memory data context whose Tables and Variables collections are filled by callers or by
 * subclasses through RefreshInternal. Handlers on both collections record the names of added and
 * removed items into a pending SchemaChangedEventArgs. SubmitSchemaChanges logs that batch, starts
 * a new one and raises SchemaChanged with the old one. RefreshAsync runs RefreshInternal and then
 * submits. Tables that are removed, or still present at disposal, are disposed if they implement
 * IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using RalneRa.Data;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public class AdHocDataContext : IDataContext
    {
        /// <summary>
        /// Pending changes since the last submit; this object is replaced rather than cleared, so a
        /// handler that keeps it never sees it change.
        /// </summary>
        private SchemaChangedEventArgs args;

        /// <summary>
        /// Snapshot of Tables after the last change event, needed because a Reset event carries no
        /// OldItems.
        /// </summary>
        private readonly List<ITabular> knownTables = new List<ITabular>();

        private ILogger logger = LogManager.GetLogger(nameof(AdHocDataContext));


        public ObservableCollection<ITabular> Tables { get; } = new ObservableCollection<ITabular>();

        public ObservableCollection<IVariable> Variables { get; } = new ObservableCollection<IVariable>();

        IEnumerable<ITabular> IDataContext.Tables => Tables;

        IEnumerable<IVariable> IDataContext.Variables => Variables;

        public ObservableCollection<RelationInfo> Relations { get; } = new ObservableCollection<RelationInfo>();

        IEnumerable<RelationInfo> IDataContext.Relations => Relations;

        public AdHocDataContext()
        {
            args = new SchemaChangedEventArgs();

            Tables.CollectionChanged += Tables_CollectionChanged;
            Variables.CollectionChanged += Variables_CollectionChanged;
        }




        public virtual string Name => "Custom data context";

        public event EventHandler<SchemaChangedEventArgs> SchemaChanged;

        public event EventHandler Disconnected;

        protected virtual void OnDisconnected()
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }


        public async Task RefreshAsync(CancellationToken cancellationToken)
        {
            try
            {
                await RefreshInternal(cancellationToken);

                // Runs after RefreshInternal, so everything a subclass adds or removes during the
                // refresh is raised as one batch.
                SubmitSchemaChanges();

            }
            catch (Exception ex)
            {
                logger.Error(ex, "An error occurred while refreshing the schema");
                // SchemaChanged is not raised on failure, so the recorded changes stay pending
                // until the next submit.
                throw;
            }
        }

        public virtual Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            // Every call returns the same shared NonTransaction instance.
            return Task.FromResult<ITransaction>(NonTransaction.Instance);
        }

        public virtual Task EnsureInitializedAsync(CancellationToken cancellation)
        {
            return Task.CompletedTask;
        }

        protected virtual Task RefreshInternal(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        private void Tables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A move only reorders the collection, so nothing is recorded and the snapshot is
            // kept.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                return;
            }

            // For example, if knownTables holds A and B and Tables is cleared, the removed tables
            // are A and B, so both are recorded as deleted.
            System.Collections.IList oldItems = e.Action == NotifyCollectionChangedAction.Reset
                ? knownTables.Except(Tables).ToList()
                : e.OldItems;

            foreach (ITabular t in oldItems ?? Array.Empty<ITabular>())
            {
                args.DeletedTables.Add(t.Name);

                // Removing a table from the context disposes it.
                if (t is IDisposable x)
                {
                    x.Dispose();
                }
            }

            foreach (ITabular t in e.NewItems ?? Array.Empty<ITabular>())
            {
                args.AddedTables.Add(t.Name);
            }

            // Refreshed after every non-move event, so the next Reset is compared against the
            // current contents.
            knownTables.Clear();
            knownTables.AddRange(Tables);
        }

        private void Variables_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Names are recorded without deduplication, so removing and then re-adding variable x
            // puts x in both lists.
            foreach (IVariable t in e.OldItems ?? Array.Empty<IVariable>())
            {
                args.DeletedVariables.Add(t.Name);
            }

            foreach (IVariable t in e.NewItems ?? Array.Empty<IVariable>())
            {
                args.AddedVariables.Add(t.Name);
            }
        }

        public void SubmitSchemaChanges()
        {
            // Nothing is logged or raised when no change is pending.
            if (args.AddedTables.Any() || args.AddedVariables.Any() || args.DeletedTables.Any() || args.DeletedVariables.Any())
            {
                args.AddedTables.ForEach(t => logger.Debug($"Table {t} added"));
                args.DeletedTables.ForEach(t => logger.Debug($"Table {t} deleted"));

                args.AddedVariables.ForEach(t => logger.Debug($"Variable {t} added"));
                args.DeletedVariables.ForEach(t => logger.Debug($"Variable {t} deleted"));

                // The batch is swapped out before the event fires, so a handler that changes
                // Tables or Variables records into the new batch.
                var tempArgs = args;
                args = new SchemaChangedEventArgs();

                SchemaChanged?.Invoke(this, tempArgs);
            }
        }

        public virtual Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken)
        {
            throw new NotSupportedException("Notifiers not supported by ad hoc data context");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Unsubscribing first keeps later changes to the collections out of the pending batch.
            Tables.CollectionChanged -= Tables_CollectionChanged;
            Variables.CollectionChanged -= Variables_CollectionChanged;

            // Only tables still in the collection are disposed here, because removed ones were
            // disposed when they left it.
            Tables.OfType<IDisposable>().ForEach(t => t.Dispose());
        }

        public virtual Task WriteAsync(ITabular data, string outputName, bool overwrite, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
