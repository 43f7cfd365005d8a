/*
 * Declares two command contracts based on IAppCommand: one run asynchronously with a progress
 * observer, one run synchronously.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps;
using RalneRa.Data;
using RalneRa.Tools;
using System.Threading.Tasks;

namespace RalneRa.Connectors
{
    public interface IAppAsyncCommand : IAppCommand
    {
        Task ExecuteAsync(Apps.Contract.IProgressObserver progressObserver);
    }

    public interface IAppSyncCommand : IAppCommand
    {
        void Execute();
    }
}
