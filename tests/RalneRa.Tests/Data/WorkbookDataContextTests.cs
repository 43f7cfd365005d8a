using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools.Excel;
using RalneRa.Tools.Sync;
using Xunit;

namespace RalneRa.Tests.Data
{
    public class WorkbookDataContextTests
    {
        private readonly Workbook workbook;
        private readonly Worksheet sheet;
        private readonly WorkbookDataContext context;

        private readonly SimpleWorkbookAccessor accessor;

        public WorkbookDataContextTests()
        {
            workbook = new InMemoryApplication().Workbooks.Add();
            sheet = workbook.Worksheets[1];
            sheet.get_Range("A1", "C3").Value = new object[,] { { "Name", "Age", "Ratio" }, { "Ann", 30.0, null }, { "Bob", 20.0, null } };
            sheet.get_Range("C2").Formula = "=B2/0";
            sheet.get_Range("C3").Formula = "=B3*Nothing";
            sheet.ListObjects.AddEx(XlListObjectSourceType.xlSrcRange, sheet.get_Range("A1", "C3"), null, XlYesNoGuess.xlYes).Name = "People";
            sheet.get_Range("E1").Value = "EU";
            ((InMemoryNames)workbook.Names).Add("Region", "=Sheet1!$E$1");
            ((InMemoryNames)workbook.Names).Add("Block", "=Sheet1!$E$1:$F$2");

            var runner = new PassthroughSyncRunner();
            accessor = new SimpleWorkbookAccessor(workbook, runner);
            context = new WorkbookDataContext(accessor, runner, new NopWorkbookEventsSource());
        }

        [Fact]
        public async Task TablesAndVariables_ReadUpdateAndSaveToSheet()
        {
            await context.EnsureInitializedAsync(CancellationToken.None);

            var people = context.GetTable("People");
            Assert.Equal(new[] { "People" }, context.Tables.Select(t => t.Name));
            Assert.Equal(new[] { "Region" }, context.Variables.Select(v => v.Name));
            Assert.Equal("EU", context.GetVariable("Region").Value);
            Assert.Equal(new[] { "Name", "Age", "Ratio", TabularListObject.AddressColumnName }, people.Columns.Select(c => c.Name));
            Assert.Equal(new object[] { "Bob", 20.0 }, new[] { people.Rows[1].Get("Name"), people.Rows[1].Get("Age") });
            Assert.Equal(new object[] { double.NaN, null }, people.Rows.Select(r => r.Get("Ratio")));

            people.Rows[1].Set("Age", 21.0);
            context.GetVariable("Region").Value = "US";
            await context.SaveChangesAsync(CancellationToken.None);

            Assert.Equal(21.0, sheet.get_Range("B3").Value);
            Assert.Equal("US", sheet.get_Range("E1").Value);
            Assert.False(people.Diff.HasChanges());
        }

        private static object[] Values(ListObject table) => ((object[,])table.Range.Value).Cast<object>().ToArray();

        [Fact]
        public async Task WriteAsync_NewTableAtSelectionThenOverwrite()
        {
            await context.EnsureInitializedAsync(CancellationToken.None);
            sheet.get_Range("H1").Select();

            await context.WriteAsync(new[] { new { Code = "x", N = 1.0 } }, "Codes", false, CancellationToken.None);
            Assert.Equal(new object[] { "Code", "N", "x", 1.0 }, Values(workbook.GetTable("Codes")));

            await context.WriteAsync(new[] { new { Code = "y", N = 2.0 }, new { Code = "z", N = 3.0 } }, "Codes", true, CancellationToken.None);
            Assert.Equal(new object[] { "Code", "N", "y", 2.0, "z", 3.0 }, Values(workbook.GetTable("Codes")));
        }

        [Fact]
        public async Task DeletedTablesAndNames_LeaveContext()
        {
            var runner = new PassthroughSyncRunner();
            var watched = new WorkbookDataContext(accessor, runner, new DebouncedWorkbookEventsSource(accessor, new BasicWorkbookChangedDataEventsSource(accessor)));
            await watched.EnsureInitializedAsync(CancellationToken.None);
            var changed = new TaskCompletionSource<SchemaChangedEventArgs>();
            watched.SchemaChanged += (s, e) => changed.TrySetResult(e);

            workbook.GetTable("People").Delete();
            workbook.Names.Item("Region").Delete();
            sheet.get_Range("A10").Select();

            Assert.Same(changed.Task, await Task.WhenAny(changed.Task, Task.Delay(5000)));
            Assert.Equal(new[] { "People" }, changed.Task.Result.DeletedTables);
            Assert.Equal(new[] { "Region" }, changed.Task.Result.DeletedVariables);
            Assert.Empty(watched.Tables);
            Assert.Empty(watched.Variables);
        }
    }
}
