using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps.Contract;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using Xunit;

namespace RalneRa.Tests.Excel
{
    public class ExcelObjectLocatorTests
    {
        [Fact]
        public void ExcelObjectLocator_WrapsRangeSheetAndWorkbookAndFindsThemAgain()
        {
            var excel = new InMemoryApplication();
            var other = excel.Workbooks.Add();
            var workbook = excel.Workbooks.Add();
            var sheet = workbook.GetSheet(1);
            sheet.Name = "My Sheet";
            var range = sheet.get_Range("B2:C3");
            var locator = new ExcelObjectLocator(new StandInExcelAccessor(excel), new SimpleWorkbookAccessor(workbook, new PassthroughSyncRunner()));

            var rangeId = (TargetIdentifier)locator.Wrap(range);
            var sheetId = (TargetIdentifier)locator.Wrap(sheet);
            var workbookId = (TargetIdentifier)locator.Wrap(other);
            var applicationId = (TargetIdentifier)locator.Wrap(excel);

            Assert.Equal(("Range", "$B$2:$C$3"), (rangeId.Kind, rangeId.Id));
            Assert.Equal(("Worksheet", "My Sheet"), (sheetId.Kind, sheetId.Id));
            Assert.Equal(("Workbook", "Book1"), (workbookId.Kind, workbookId.Id));
            var found = (Range)locator.Unwrap(rangeId);
            Assert.Equal("$B$2:$C$3", found.get_Address());
            Assert.Same(sheet, found.Worksheet);
            Assert.Same(sheet, locator.FindTarget(sheetId.Kind, sheetId.Id));
            Assert.Same(other, locator.Unwrap(workbookId));
            Assert.Same(workbook, locator.FindTarget("Workbook", null));
            Assert.Same(excel, locator.Unwrap(applicationId));
            Assert.Equal("not excel", locator.Wrap("not excel"));
        }
    }
}
