using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataWebServices;
using Newtonsoft.Json.Linq;
using RalneRa.Data;
using RalneRa.Data.AirTable;
using RalneRa.Data.AirTable.Api;
using Xunit;

namespace RalneRa.Tests.DataConnectors
{
    public sealed class AirtableTests : IDisposable
    {
        private readonly JObject bases = JObject.Parse(@"{ app1: [
            { id: 'tblTasks', name: 'Tasks', primaryFieldId: 'fldName', fields: [
                { id: 'fldName', name: 'Name', type: 'singleLineText' },
                { id: 'fldTags', name: 'Tags', type: 'multipleSelects', options: { choices: [ { name: 'urgent', color: 'redBright' }, { name: 'later' } ] } },
                { id: 'fldOwner', name: 'Owner', type: 'multipleRecordLinks', options: { linkedTableId: 'tblPeople' } },
                { id: 'fldEstimate', name: 'Estimate', type: 'number', options: { precision: 1 } },
                { id: 'fldStatus', name: 'Status', type: 'singleSelect', options: { choices: [ { name: 'Done', color: 'greenLight2' } ] } },
                { id: 'fldNo', name: 'No', type: 'autoNumber' },
                { id: 'fldNotes', name: 'Notes', type: 'richText' } ],
              records: [] },
            { id: 'tblPeople', name: 'People', primaryFieldId: 'fldPName', fields: [ { id: 'fldPName', name: 'Name', type: 'singleLineText' } ],
              records: [ { id: 'recAnn', fields: { fldPName: 'Ann' } }, { id: 'recBob', fields: { fldPName: 'Bob' } } ] } ] }");

        private readonly AirtableStandIn server;
        private readonly AirtableClient client;

        public AirtableTests()
        {
            var tasks = (JArray)bases["app1"][0]["records"];
            for (var i = 0; i < 130; i++)
                tasks.Add(new JObject
                {
                    ["id"] = $"rec{i:000}",
                    ["fields"] = new JObject { ["fldName"] = $"Task {i}", ["fldTags"] = new JArray("urgent", "later"), ["fldOwner"] = new JArray("recBob", "recAnn"), ["fldEstimate"] = i / 2.0 },
                });
            server = new AirtableStandIn(bases);
            client = new AirtableClient("key") { BaseAddress = new Uri(server.Url) };
        }

        public void Dispose() => server.Dispose();

        private TabularAirtable Tasks()
        {
            var tables = bases["app1"].ToObject<List<AirTableTableInfo>>();
            return new TabularAirtable(client, "app1", tables[0], tables);
        }

        [Fact]
        public void Table_PagesThroughRecordsAndResolvesLinksAndTags()
        {
            var table = Tasks();

            Assert.Equal(new[] { "Id", "Name", "Tags", "Owner", "Estimate", "Status", "No" }, table.Columns.Select(c => c.Name));
            Assert.Equal(130, table.Rows.Count);
            var row = table.Rows[7];
            Assert.Equal(new object[] { "rec007", "Task 7", "urgent; later", "Bob; Ann", 3.5 }, new[] { "Id", "Name", "Tags", "Owner", "Estimate" }.Select(row.Get));
            Assert.Equal(new[] { "Ann", "Bob" }, table.Columns["Owner"].GetSuggestedValues().Cast<string>().OrderBy(n => n));
            Assert.True(table.Columns["No"].IsReadOnly);
            var done = ((IFormattableColumn)table.Columns["Status"]).ColorMapping["Done"];
            Assert.Equal((Color.White.ToArgb(), Color.FromArgb(76, 166, 76).ToArgb()), (done.ForeColor.ToArgb(), done.BackColor.ToArgb()));
        }

        [Fact]
        public async Task SaveChanges_InsertsInBatchesUpdatesAndDeletes()
        {
            var table = Tasks();
            var progress = new CancellationProgressObserver(CancellationToken.None);
            await table.EnsureLoadedAsync(TabularLoadScope.Full, progress);

            for (var i = 0; i < 12; i++)
            {
                var row = table.AddRow();
                row.Set("Name", $"New {i}");
                row.Set("Owner", "an");
            }
            table.Rows[0].Set("Estimate", 9.5);
            table.Rows[0].Set("Tags", "later");
            table.Delete(table.Rows[1]);
            await table.SaveChangesAsync(progress);

            Assert.StartsWith("rec", (string)table.Rows.Last().Get("Id"));
            var reloaded = Tasks();
            Assert.Equal(141, reloaded.Rows.Count);
            Assert.DoesNotContain(reloaded.Rows, r => (string)r.Get("Id") == "rec001");
            Assert.Equal(new object[] { 9.5, "later" }, new[] { "Estimate", "Tags" }.Select(reloaded.Rows[0].Get));
            Assert.Equal(Enumerable.Range(0, 12).Select(i => $"New {i}"), reloaded.Rows.Skip(129).Select(r => r.Get("Name")));
            Assert.Equal("Ann", reloaded.Rows.Last().Get("Owner"));
        }
    }
}
