using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataWebServices;
using Newtonsoft.Json.Linq;
using RalneRa.Data;
using RalneRa.Data.CSV;
using RalneRa.Data.GoogleSheets;
using Xunit;

namespace RalneRa.Tests.DataConnectors
{
    public class CsvAndGoogleSheetsTests
    {
        [Fact]
        public async Task CsvFolder_IsDataContextWithTypedColumns()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ralnera-csv-" + Guid.NewGuid().ToString("n"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "people.csv"),
                    "Name,Age,Score,Active,Joined,Code\n\"Lee, Ann\",30,1.5,true,2024-01-31,7\nBob,,2,false,2023-12-01,A7\n");
                File.WriteAllText(Path.Combine(folder, "notes.csv"), "Text\nhello\n");
                File.WriteAllText(Path.Combine(folder, "readme.txt"), "not a table");
                using var context = new CsvDataContext(folder);

                await context.EnsureInitializedAsync(CancellationToken.None);

                Assert.Equal(new[] { "notes", "people" }, context.Tables.Select(t => t.Name));
                var people = context.Tables.Single(t => t.Name == "people");
                Assert.Equal(new[] { BaseDataType.Text, BaseDataType.Number, BaseDataType.Number, BaseDataType.Boolean, BaseDataType.DateTime, BaseDataType.Text },
                    people.Columns.Select(c => c.DataType));
                Assert.Equal(new object[] { "Lee, Ann", 30.0, 1.5, true, new DateTime(2024, 1, 31), "7" }, people.Columns.Select(c => people.Rows[0][c]));
                Assert.Null(people.Rows[1].Get("Age"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void GoogleSheet_IsTable()
        {
            using var server = new GoogleSheetsStandIn(JObject.Parse(@"{ sheet1: { Orders: [
                [ 'Item', 'Qty', 'Paid', 'Note' ], [ 'Pen', 3, true, 'gift' ], [ 'Ink', 2.5, false, '' ], [ 'Pad', '', true ], [ '', '', '', '' ] ] } }"));
            var table = new TabularGoogleSheets("sheet1", "Orders", "key") { BaseAddress = new Uri(server.Url) };

            Assert.Equal(new[] { BaseDataType.Text, BaseDataType.Number, BaseDataType.Boolean, BaseDataType.Text }, table.Columns.Select(c => c.DataType));
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(new object[] { "Ink", 2.5, false, null }, table.Columns.Select(c => table.Rows[1][c]));
            Assert.Equal(new object[] { "Pad", null, true, null }, table.Columns.Select(c => table.Rows[2][c]));
            Assert.Throws<NotSupportedException>(() => table.SaveChanges());
        }
    }
}
