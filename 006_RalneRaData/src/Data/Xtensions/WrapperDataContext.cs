/*
 * Abstract base that forwards each member it declares to one wrapped context, letting subclasses
 * override selected members. Name, Tables, Variables, Dispose, notifier retrieval, initialization,
 * refresh and writes are virtual; Relations, BeginTransactionAsync and both events always go to
 * the wrapped context.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data
{
    public abstract class WrapperDataContext : IDataContext
    {
        private readonly IDataContext context;

        public WrapperDataContext(IDataContext context)
        {
            this.context = context;
        }

        public virtual string Name => context.Name;
        /// <summary>
        /// Overriding Tables does not change Relations, which still reports the wrapped context's
        /// relations.
        /// </summary>
        public virtual IEnumerable<ITabular> Tables => context.Tables;
        public virtual IEnumerable<IVariable> Variables => context.Variables;
        public IEnumerable<RelationInfo> Relations => context.Relations;

        /// <summary>
        /// Event accessors forward subscriptions, so handlers are held by the wrapped context and
        /// receive it as sender.
        /// </summary>
        public event System.EventHandler<SchemaChangedEventArgs> SchemaChanged
        {
            add => context.SchemaChanged += value;
            remove => context.SchemaChanged -= value;
        }
        public event System.EventHandler Disconnected
        {
            add => context.Disconnected += value;
            remove => context.Disconnected -= value;
        }

        public Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            return context.BeginTransactionAsync(cancellationToken);
        }

        /// <summary>
        /// Overrides should call this base so the wrapped context is still disposed along with the
        /// wrapper.
        /// </summary>
        public virtual void Dispose()
        {
            context.Dispose();
        }

        public virtual Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken)
        {
            return context.GetNotifierAsync(eventName, cancellationToken);
        }

        public virtual Task EnsureInitializedAsync(CancellationToken cancellationToken)
        {
            return context.EnsureInitializedAsync(cancellationToken);
        }

        public virtual Task RefreshAsync(CancellationToken cancellationToken)
        {
            return context.RefreshAsync(cancellationToken);
        }

        public virtual Task WriteAsync(ITabular data, string outputName, bool overwrite, CancellationToken cancellationToken)
        {
            return context.WriteAsync(data, outputName, overwrite, cancellationToken);
        }
    }
}
