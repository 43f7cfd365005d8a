/*
 * Carries a worksheet and the list of ranges reported for it; both are set once in the constructor
 * and read-only afterwards.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace RalneRa.Data
{
    public class SheetAreasChangedEventArgs
    {
        public SheetAreasChangedEventArgs(Worksheet worksheet, IReadOnlyList<Microsoft.Office.Interop.Excel.Range> ranges)
        {
            Worksheet = worksheet;
            Areas = ranges;
        }
        public Worksheet Worksheet { get; }
        public IReadOnlyList<Microsoft.Office.Interop.Excel.Range> Areas { get; }
    }
}
