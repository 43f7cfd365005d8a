/*
 * Gives the base lifetime manager a key function returning the Excel application's window handle.
 */
using RalneRa.Apps.Contract;
using RalneRa.Apps.Tools;

namespace RalneRa.Tools
{
    internal sealed class PerExcelWindowLifetimeManager : CustomKeyLifetimeManager<int>
    {
        public PerExcelWindowLifetimeManager() : base(() => Globals.ThisAddIn.Application.Hwnd)
        { }
    }
}
