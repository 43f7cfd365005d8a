using System.Linq;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Data;
using RalneRa.Tools.Excel;
using Xunit;

namespace RalneRa.Tests.Excel
{
    public class RangeHelpersTests
    {
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        [Fact]
        public void RangeHelpers_WriteATableFindItByNameAndReadItsData()
        {
            var excel = new InMemoryApplication();
            var workbook = excel.Workbooks.Add();
            var sheet = workbook.GetSheet(1);
            sheet.Range["B6"].Value = "below";

            var table = sheet.Range["B2"].WriteTable(new[] { new Person { Name = "Ann", Age = 31 }, new Person { Name = "Bob", Age = 42 } }, "People");

            Assert.Same(table, workbook.GetTable("people"));
            Assert.Same(table, excel.GetTable("PEOPLE"));
            Assert.Equal("Sheet1!$B$2:$C$4", table.Range.GetAddressInfo().ToString());
            Assert.Equal(new[] { "Name", "Age" }, table.GetHeaders());
            Assert.Equal(new object[] { "Ann", 31.0, "Bob", 42.0 }, table.DataBodyRange.GetData().Cast<object>());
            Assert.Equal(new object[] { 31.0, 42.0 }, table.ListColumns["Age"].DataBodyRange.GetData().Cast<object>());
            Assert.False(table.ListColumns[1].HasFormula());
            Assert.Equal(new object[,] { { "Bob" } }, sheet.Range["B4"].GetData());
            Assert.Equal("below", sheet.Range["B8"].Value);
        }

        [Fact]
        public void Resize_InsertsOrDeletesRowsBelowTheRange()
        {
            var sheet = (Worksheet)new InMemoryApplication().Workbooks.Add().ActiveSheet;
            sheet.Range["A1:A3"].Value = new object[,] { { 1 }, { 2 }, { 3 } };
            sheet.Range["A5"].Value = "below";

            var grown = sheet.Range["A1:A3"].Resize(5, 2);
            Assert.Equal("$A$1:$B$5", grown.get_Address());
            Assert.Equal("below", sheet.Range["A7"].Value);

            var shrunk = sheet.Range["A1:A3"].Resize(1, 1);
            Assert.Equal("$A$1", shrunk.get_Address());
            Assert.Equal(1.0, sheet.Range["A1"].Value);
            Assert.Equal("below", sheet.Range["A5"].Value);
        }
    }
}
