// Stand-in for what VSTO (not served; it needs Office and the VSTO runtime) generates into an add-in project and sets when
// Excel loads the add-in: Globals.ThisAddIn with the host's Excel application, the add-in's custom task panes, its Shutdown
// event, and the ribbon the add-in hands to Office. Compiled into the RalneRa assembly, as the designer's code is; nothing
// loads the add-in here, so nothing sets it.
using System;
using Microsoft.Office.Tools;
using RalneRa.UI;
using Excel = Microsoft.Office.Interop.Excel;

namespace RalneRa
{
    internal sealed class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }

    internal sealed class ThisAddIn
    {
        public Excel.Application Application { get; set; }
        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();
        public Ribbon2 Ribbon { get; set; }
        public event EventHandler Shutdown;
    }
}
