// Stand-in for the Excel primary interop assembly (Excel is not available here):
// the enumerations the code names, with Excel's values.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlReferenceStyle
    {
        xlA1 = 1,
        xlR1C1 = -4150,
    }

    public enum XlInsertShiftDirection
    {
        xlShiftDown = -4121,
        xlShiftToRight = -4161,
    }

    public enum XlDeleteShiftDirection
    {
        xlShiftToLeft = -4159,
        xlShiftUp = -4162,
    }

    public enum XlListObjectSourceType
    {
        xlSrcRange = 1,
    }

    public enum XlYesNoGuess
    {
        xlGuess = 0,
        xlYes = 1,
        xlNo = 2,
    }

    public enum XlDVType
    {
        xlValidateList = 3,
    }

    public enum XlDVAlertStyle
    {
        xlValidAlertStop = 1,
        xlValidAlertInformation = 3,
    }

    public enum XlFormatConditionOperator
    {
        xlBetween = 1,
    }

    public enum XlCVError
    {
        xlErrValue = 2015,
    }
}
