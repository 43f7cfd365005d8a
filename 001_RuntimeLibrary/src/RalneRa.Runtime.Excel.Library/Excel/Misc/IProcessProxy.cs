using RalneRa.Apps.Contract;
using System;

namespace RalneRa.Runtime.Library.Excel
{
    /// <summary>
    /// Base interface for proxies that live in remote appdomains i.e. in extensions appdomain.
    /// </summary>
    public interface IProcessProxy
    {
        void InitializeServices(IntPtr excelHwnd, Rid rootFolderLocation, IExcelEventsDispatcher excelEventsDispatcher);
    }
}
