/*
 * Defines a source of tables, variables and relations. MergedDataContext calls
 * EnsureInitializedAsync on each child before it exposes that child's members. It forwards each
 * child's SchemaChanged event and routes transactions, notifiers and writes to its first child.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace RalneRa.Data
{
    public interface IDataContext : IDisposable
    {
        string Name { get; }
        Task EnsureInitializedAsync(CancellationToken cancellationToken);
        IEnumerable<RelationInfo> Relations { get; }
        IEnumerable<ITabular> Tables { get; }
        IEnumerable<IVariable> Variables { get; }

        event EventHandler<SchemaChangedEventArgs> SchemaChanged;
        event EventHandler Disconnected;

        Task RefreshAsync(CancellationToken cancellationToken);
        Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken);
        Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken);
        Task WriteAsync(ITabular data, string outputName, bool overwrite, CancellationToken cancellationToken);
    }
}
