using System;

namespace RalneRa.Apps.Contract
{
    public interface IAppHost
    {
        IRalneRaLogger Logger { get; }
        IAssemblyLoader AssemblyLoader { get; }
        ILicensingServiceProvider LicensingServiceProvider { get; }
        IShortcutService ShortcutService { get; }
        IContextMenuService ContextMenuService { get; }
        IDialogService DialogService { get; }
        ISyncRunner SyncRunner { get; }
        IDataStore DataStore { get; }
        IExcelAccessor ExcelAccessor { get; }
        IWorkbookAccessor WorkbookAccessor { get; }
        Version Version { get; }
    }
}
