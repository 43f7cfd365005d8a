/*
 * Merges a list of child data contexts, which the subclass fills in RegisterDataContexts, into one
 * IDataContext. Tables, Variables and Relations are flattened from all children in registration
 * order. Transactions, notifiers and writes go to the first child only. EnsureInitializedAsync
 * must run first, because children exist only after it registers them. It initializes each child
 * in turn and re-raises their SchemaChanged events with this object as sender. Dispose and
 * RefreshAsync each go through every child in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Tools;

namespace RalneRa.Data.Context
{
    public abstract class MergedDataContext : IDataContext
    {
        public ICollection<IDataContext> ChildDataContexts => childDataContexts;
        private readonly List<IDataContext> childDataContexts = new List<IDataContext>();

        /// <summary>
        /// Created by the first EnsureInitializedAsync call. Later calls await the same task, so
        /// registration and subscription happen once, and a failure is rethrown to every later
        /// caller with no retry.
        /// </summary>
        private TaskCompletionSource<bool> tcs = null;

        public event EventHandler Disconnected = delegate { };

        protected abstract void RegisterDataContexts(IList<IDataContext> contexts);

        public MergedDataContext()
        {
        }

        public string Name => "Merged data context";

        public IEnumerable<ITabular> Tables => this.childDataContexts.SelectMany(dc => dc.Tables);

        public IEnumerable<IVariable> Variables => this.childDataContexts.SelectMany(dc => dc.Variables);

        public IEnumerable<RelationInfo> Relations => this.childDataContexts.SelectMany(dc => dc.Relations);

        public event EventHandler<SchemaChangedEventArgs> SchemaChanged;
        public event EventHandler<DataChangedEventArgs> TableDataChanged;
        public event EventHandler<VariableChangedEventArgs> VariableChanged;

        public Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            // First throws InvalidOperationException when no child is registered, for example
            // before EnsureInitializedAsync has run.
            return childDataContexts.First().BeginTransactionAsync(cancellationToken);
        }

        public void Dispose()
        {
            this.childDataContexts.ForEach(dc => dc.Dispose());
        }

        public async Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellation)
        {
            // When there is no first child, the Reduce fallback supplies a completed task whose
            // notifier is null.
            return await childDataContexts.FirstOptional().Map(c => c.GetNotifierAsync(eventName, cancellation))
                                          .Reduce(() => Task.FromResult<IEventNotifier2>(null));
        }

        public async Task EnsureInitializedAsync(CancellationToken cancellationToken)
        {
            if (tcs == null)
            {
                tcs = new TaskCompletionSource<bool>();
                try
                {
                    this.RegisterDataContexts(childDataContexts);
                    foreach (IDataContext dc in childDataContexts)
                    {
                        await dc.EnsureInitializedAsync(cancellationToken);
                        // Subscribed only after the child has initialized. The handler swaps the
                        // sender for this merged context and passes the child's event args through
                        // unchanged.
                        dc.SchemaChanged += (s, e) => SchemaChanged?.Invoke(this, e);
                    }
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    // The exception is kept in the task, so the await below rethrows it here and
                    // on every later call.
                    tcs.SetException(e);
                }
            }

            await tcs.Task;
        }

        public async Task RefreshAsync(CancellationToken cancellationToken)
        {
            foreach (IDataContext dc in childDataContexts)
            {
                await dc.RefreshAsync(cancellationToken);
            }
        }

        public async Task WriteAsync(ITabular data, string outputName, bool overwrite, CancellationToken cancellationToken)
        {
            // With no children, nothing is written.
            await childDataContexts.FirstOptional().DoAsync(dc => dc.WriteAsync(data, outputName, overwrite, cancellationToken));
        }
    }
}
