/*
 * Event data carrying the name of the affected workbook object.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace RalneRa.Data
{

    public class WorkbookDataEventArgs:EventArgs
    {
        public WorkbookDataEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
