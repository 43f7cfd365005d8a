// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// COM add-ins that Excel connects (ribbons get their customUI and onLoad).
using System;
using ExcelDna.Integration.CustomUI;

namespace ExcelDna.Integration
{
    public class ExcelComAddIn
    {
        public string FriendlyName { get; set; }

        public virtual void OnBeginShutdown(ref Array custom)
        {
        }
    }

    public static class ExcelComAddInHelper
    {
        public static void LoadComAddIn(ExcelComAddIn addIn)
        {
            ExcelDnaStandIn.MainThread.Send(() =>
            {
                if (addIn is ExcelRibbon ribbon)
                {
                    var ribbonUI = new RibbonUI(ribbon, ribbon.GetCustomUI("Microsoft.Excel.Workbook"));
                    ExcelDnaStandIn.ribbons.Add(ribbonUI);
                    ribbonUI.Load();
                }
            });
        }
    }
}
