using System;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Connectors
{
    /// <summary>
    /// An Excel table that can be linked to a remote table through its <see cref="Query"/>.
    /// </summary>
    public interface ILocalTabular : ITabular
    {
        IQuery Query { get; set; }

        Task RefreshAsync(IConnectionCredentials connectionCredentials, IProgressObserver progressObserver);
        Task PushAsNewAsync(IConnection connection, IConnectionCredentials connectionCredentials, IProgressObserver progressObserver);
        Task MergeAsync(IConnectionCredentials connectionCredentials, Func<UI.Diff.MergeData, Option<ITabular>> mergeResolverFunction, IProgressObserver progressObserver);
        DateTime? GetLastSyncTime();
        void Format(Action<ListObject> formatAction);
    }
}
