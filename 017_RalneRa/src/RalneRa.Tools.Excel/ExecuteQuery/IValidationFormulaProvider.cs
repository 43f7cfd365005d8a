/*
 * Contract for producing a formula string for a table column from option strings.
 */
using System.Collections.Generic;

namespace RalneRa.Tools.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    public interface IValidationFormulaProvider
    {
        string GetFormula(Excel.ListColumn listColumn, IEnumerable<string> options);
    }
}
