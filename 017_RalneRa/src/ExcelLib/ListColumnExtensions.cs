/*
 * Sets Excel list data validation on table columns, with the list formula taken from an
 * IValidationFormulaProvider, and checks whether a column holds formulas.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace RalneRa.Tools.Excel
{
    public static class ListColumnExtensions
    {
        public static void SetValidationListEnum(this ListColumn col, Type enumType, IValidationFormulaProvider validationFormulaProvider)
        {
            col.SetAllowedOptions(Enum.GetNames(enumType), validationFormulaProvider);
        }

        // col.DataBodyRange is null when there are no rows
        public static void SetSuggestedOptions(this ListColumn col, string[] predefinedOptions, IValidationFormulaProvider validationFormulaProvider)
        {
            // With no data rows, the rule goes on a range derived from the column's full range
            // instead, so an empty table still gets validation.
            var range = col.DataBodyRange ?? col.Range.GetRelativeRange(2, 1, 2, 1);

            // Existing validation is removed first so that Add does not clash with a rule already
            // on the range.
            range.Validation.Delete();
            var x = range.Validation;
            // Information style with ShowError off accepts any typed value, so the list only
            // offers suggestions.
            x.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertInformation, XlFormatConditionOperator.xlBetween, validationFormulaProvider.GetFormula(col, predefinedOptions), Type.Missing);
            x.ShowError = false;
            x.ShowInput = false;
            x.IgnoreBlank = true;
        }

        public static void SetAllowedOptions(this ListColumn col, string[] predefinedOptions, IValidationFormulaProvider validationFormulaProvider, string? errorMessage = null, string? errorTitle = null)
        {
            var range = col.DataBodyRange ?? col.Range.GetRelativeRange(2, 1, 2, 1);
            range.Validation.Delete();
            var x = range.Validation;
            // Unlike SetSuggestedOptions, this uses Stop style with ShowError on, so Excel shows
            // the error dialog for values outside the list.
            x.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertStop, XlFormatConditionOperator.xlBetween, validationFormulaProvider.GetFormula(col, predefinedOptions), Type.Missing);
            x.ShowError = true;
            x.ErrorMessage = errorMessage ?? ("You've entered a value not in the list. Press OK if this is intentional.");
            x.ErrorTitle = errorTitle ?? ("Entered value not in list");

        }

        public static bool HasFormula(this ListColumn listColumn)
        {
            // Row 2 of the column's range is the first cell below the header, and only that cell
            // is checked, standing for the whole column.
            var cell = listColumn.Range[2, 1];
            return cell.HasFormula;
        }
    }
}
