// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// Excel's error values as Excel-DNA passes them, with Excel's codes.
namespace ExcelDna.Integration
{
    public enum ExcelError
    {
        ExcelErrorNull = 0,
        ExcelErrorDiv0 = 7,
        ExcelErrorValue = 15,
        ExcelErrorRef = 23,
        ExcelErrorName = 29,
        ExcelErrorNum = 36,
        ExcelErrorNA = 42,
        ExcelErrorGettingData = 43,
    }
}
