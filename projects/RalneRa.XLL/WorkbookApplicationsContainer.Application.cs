using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace RalneRa.XLL
{
    partial class WorkbookApplicationsContainer
    {
        void AttachToApplication(Application application)
        {
            var events = (AppEvents_Event)application;
            events.WorkbookActivate += Application_WorkbookActivate;
            events.WorkbookAfterSave += Application_WorkbookAfterSave;
            events.WorkbookBeforeClose += (Workbook wb, ref bool cancel) =>
            {
                // the close can still be cancelled: look again once it is done
                var name = wb.FullName;
                syncRunner.Enqueue(() =>
                {
                    if (!application.Workbooks.OfType<Workbook>().Any(w => w.FullName == name))
                        WorkbookClosed(name);
                }, false);
            };
            runtimeClientAPI.WorkbookAppStartRequested += RuntimeClientAPI_WorkbookAppStartRequested;

            if (application.ActiveWorkbook != null)
                Application_WorkbookActivate(application.ActiveWorkbook);
        }
    }
}
