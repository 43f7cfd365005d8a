using Microsoft.Office.Interop.Excel;

namespace RalneRa.Connectors
{
    public partial class LocalDataService
    {
        private void ee(Application application)
        {
            var events = (AppEvents_Event)application;
            events.SheetActivate += A_SheetActivate;
            events.SheetSelectionChange += ExcelSelectionChanged;
        }
    }
}
