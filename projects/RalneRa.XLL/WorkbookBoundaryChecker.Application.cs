using Microsoft.Office.Interop.Excel;

namespace RalneRa.XLL.Services
{
    internal partial class WorkbookBoundaryChecker
    {
        private void Init(Application application)
        {
            ((AppEvents_Event)application).WorkbookActivate += UpdateIsInScope;
            ((AppEvents_Event)application).WorkbookDeactivate += UpdateIsInScope;
            UpdateIsInScope(application.ActiveWorkbook);
        }
    }
}
