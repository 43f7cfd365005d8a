using Microsoft.Office.Interop.Excel;

namespace RalneRa.Connectors
{
    public partial class WorkbookDataStoreGetter
    {
        private void ef(Application application)
        {
            ((AppEvents_Event)application).WorkbookActivate += wb_WorkbookActivate;
        }
    }
}
