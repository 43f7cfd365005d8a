/*
 * Runs the application proxy inside the runner process, building its Excel and workbook accessors
 * from a window handle and a root folder location. The raw Application and workbook objects are
 * registered for later release, and proxy wrapping is layered over them. InitializeServices must
 * run before the accessors are created, since creation reads the handle, location and dispatcher
 * it stores. Unload and StartUnload flag SyndicatedAsyncEventsExcelPIAProxy as shutting down
 * before the base unload runs.
 */
using System;
using System.Runtime.Remoting;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools.Excel;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Runtime.Library;

namespace RalneRa.Runtime.AppRunner;

class ProcessProxy : ApplicationProxy, IProcessProxy
{
    private IntPtr excelHwnd;
    private Rid rootFolderLocation;
    private IExcelEventsDispatcher excelEventsDispatcher;
    private readonly ISyncRunner syncRunner;

    protected override ISyncRunner SyncRunner => syncRunner;

    public ProcessProxy(ISyncRunner syncRunner)
    {
        this.syncRunner = syncRunner;
    }

    public void InitializeServices(IntPtr excelHwnd, Rid rootFolderLocation, IExcelEventsDispatcher excelEventsDispatcher)
    {
        this.excelHwnd = excelHwnd;
        this.rootFolderLocation = rootFolderLocation;
        this.excelEventsDispatcher = excelEventsDispatcher;
    }

    protected override void CreateExcelAccessors(out IExcelAccessor excelAccessor, out IWorkbookAccessor workbookAccessor)
    {

        excelAccessor = new HwndExcelAccessor(excelHwnd, syncRunner).WithRetry();
        // A location whose StoreKind is "Workbook" selects that workbook by StoreName; any other
        // kind uses the active workbook.
        workbookAccessor = rootFolderLocation.StoreKind == "Workbook" ? new ByNameWorkbookAccessor(excelAccessor, rootFolderLocation.StoreName) : new ActiveWorkbookAccessor(excelAccessor);

        // Registering the raw objects in CreatedRcwRegistry lets StartUnload release them
        // together.
        excelAccessor.Enqueue(a => CreatedRcwRegistry.Add(a), sync: true);
        workbookAccessor.Enqueue(a => CreatedRcwRegistry.Add(a), runImmediatelyIfPossible: true);
        // The locator is built over the unwrapped accessors, before they are replaced below.
        var objectLocator = new ExcelObjectLocator(excelAccessor, workbookAccessor);

        // The workbook accessor is rebuilt over the proxied Excel accessor so workbooks it returns
        // come through the same wrapping.
        excelAccessor = new ProxiedExcelAccessor(excelAccessor, excelEventsDispatcher, objectLocator, syncRunner);
        workbookAccessor = rootFolderLocation.StoreKind == "Workbook" ?
            new ByNameWorkbookAccessor(excelAccessor, rootFolderLocation.StoreName) : new ActiveWorkbookAccessor(excelAccessor);
    }

    public override void Unload()
    {
        SyndicatedAsyncEventsExcelPIAProxy.ShuttingDown = true;
        base.Unload();
    }

    public override void StartUnload()
    {
        SyndicatedAsyncEventsExcelPIAProxy.ShuttingDown = true;
        base.StartUnload();
        // Release runs after the base unload has started, through TryDo under the "Release RCW
        // objects" label.
        TryDo(() => CreatedRcwRegistry.ReleaseAll(), "Release RCW objects");
    }
}
