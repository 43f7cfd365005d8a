/*
 * Serves the data context asynchronously and raises events when the context or its schema changes;
 * it is IDisposable and has an Initialize step.
 */
using RalneRa.Data;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface IDataContextService : IDisposable
    {
        Task<IDataContext> GetDataContextAsync(CancellationToken cancellationToken);

        event EventHandler DataContextChanged;

        event EventHandler SchemaChanged;

        void Initialize();
    }
}
