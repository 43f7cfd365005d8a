using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataWebServices;
using Newtonsoft.Json.Linq;
using RalneRa.Data;
using RalneRa.Data.Monday;
using Xunit;

namespace RalneRa.Tests.DataConnectors
{
    public sealed class MondayTests : IDisposable
    {
        private readonly JObject state;
        private readonly MondayStandIn server;
        private readonly MondayService service;

        public MondayTests()
        {
            state = JObject.Parse(@"{
              users: [ { id: 1, name: 'Ann' }, { id: 2, name: 'Bob', enabled: false } ],
              teams: [ { id: 10, name: 'Sales' } ],
              boards: [ {
                id: 7, name: 'Tasks', workspace: { id: 3, name: 'Ops' },
                columns: [
                  { id: 'name', title: 'Name', type: 'name', settings_str: '{}' },
                  { id: 'status', title: 'Status', type: 'status', settings_str: '{""labels"":{""0"":""Working on it"",""1"":""Done"",""2"":""Stuck""}}' },
                  { id: 'date4', title: 'Due date', type: 'date', settings_str: '{}' },
                  { id: 'numbers', title: 'Budget', type: 'numbers', settings_str: '{}' },
                  { id: 'person', title: 'Owner', type: 'people', settings_str: '{}' },
                  { id: 'check', title: 'Approved', type: 'checkbox', settings_str: '{}' },
                  { id: 'subitems', title: 'Subitems', type: 'subtasks', settings_str: '{}' } ],
                groups: [ { id: 'topics', title: 'This week', position: 1 }, { id: 'later', title: 'Later', position: 2 } ],
                items: [
                  { id: 101, name: 'Plan', group: { id: 'topics' }, column_values: [
                    { id: 'status', value: '{""index"":1}' }, { id: 'date4', value: '{""date"":""2024-03-01"",""time"":null}' },
                    { id: 'numbers', value: '""250""' }, { id: 'person', value: '{""personsAndTeams"":[{""id"":1,""kind"":""person""},{""id"":10,""kind"":""team""}]}' },
                    { id: 'check', value: '{""checked"":""true""}' }, { id: 'subitems', value: null } ] },
                  { id: 102, name: 'Build', group: { id: 'topics' }, column_values: [
                    { id: 'status', value: '{""index"":2}' }, { id: 'date4', value: null }, { id: 'numbers', value: '""50""' },
                    { id: 'person', value: '{""personsAndTeams"":[{""id"":2,""kind"":""person""}]}' }, { id: 'check', value: null }, { id: 'subitems', value: null } ] },
                  { id: 103, name: 'Ship', group: { id: 'later' }, column_values: [
                    { id: 'status', value: '{""index"":0}' }, { id: 'date4', value: null }, { id: 'numbers', value: '""900""' },
                    { id: 'person', value: null }, { id: 'check', value: null }, { id: 'subitems', value: null } ] } ]
              } ]
            }");
            server = new MondayStandIn(state);
            service = new MondayService(new MondayClient(new MondayHttpChannel("key") { BaseAddress = new Uri(server.Url) }));
        }

        public void Dispose() => server.Dispose();

        private TabularMonday Board(string filterFormula = null)
        {
            var board = service.GetBoard(7);
            var table = MondayTabularBuilderExtensions.FromMondayDotCom(service, board, true);
            table.FilterFormula = filterFormula;
            return table;
        }

        private static string[] Names(ITabular table) => table.Rows.Select(r => (string)r.Get("_name")).OrderBy(n => n).ToArray();

        [Fact]
        public void Board_LoadsAsTableWithTypedColumns()
        {
            var table = Board();

            Assert.Equal("Ops.Tasks", table.Name);
            Assert.Equal(new[] { "_id", "_name", "_group", "Status", "Due date", "Budget", "Owner", "Approved" }, table.Columns.Select(c => c.Name));
            Assert.Equal(new[] { BaseDataType.Number, BaseDataType.Text, BaseDataType.DateTime, BaseDataType.Number, BaseDataType.Boolean },
                new[] { "_id", "Status", "Due date", "Budget", "Approved" }.Select(c => table.Columns[c].DataType));
            var plan = table.Rows.Single(r => (string)r.Get("_name") == "Plan");
            Assert.Equal(101.0, plan.Get("_id"));
            Assert.Equal("This week", plan.Get("_group"));
            Assert.Equal("Done", plan.Get("Status"));
            Assert.Equal(new DateTime(2024, 3, 1), plan.Get("Due date"));
            Assert.Equal(250.0, plan.Get("Budget"));
            Assert.Equal("Ann; [Sales]", plan.Get("Owner"));
            Assert.Equal(true, plan.Get("Approved"));
            Assert.Equal("Bob", table.Rows.Single(r => (string)r.Get("_name") == "Build").Get("Owner"));
            Assert.Equal(new[] { "Working on it", "Done", "Stuck" }, table.Columns["Status"].GetSuggestedValues());
        }

        [Fact]
        public void Board_ReadsAllItemPages()
        {
            var items = (JArray)state["boards"][0]["items"];
            for (var id = 200; id < 800; id++)
                items.Add(new JObject { ["id"] = id, ["name"] = "Item " + id, ["group"] = new JObject { ["id"] = "later" }, ["column_values"] = new JArray() });

            Assert.Equal(603, Board().Rows.Count);
        }

        [Fact]
        public void FilterFormula_IsSentAsMondayRules()
        {
            Assert.Equal(new[] { "Build", "Plan" }, Names(Board("Status in (\"Done\", \"Stuck\") and Budget < 300")));
            Assert.Equal(new[] { "Plan", "Ship" }, Names(Board("[Due date] != null or Budget >= 900")));
            Assert.Equal(new[] { "Ship" }, Names(Board("_name contains \"hi\"")));
        }

        [Fact]
        public void FilterFormula_SyntaxErrorIsReported()
        {
            var error = Assert.Throws<FormatException>(() => Board("Status = \"Done\" and Budget >").Rows);
            Assert.Contains("position 29", error.Message);
        }

        [Fact]
        public async Task SaveChanges_CreatesUpdatesAndDeletesItems()
        {
            var table = Board();
            var progress = new CancellationProgressObserver(CancellationToken.None);
            await table.EnsureLoadedAsync(TabularLoadScope.Full, progress);

            var added = table.AddRow();
            added.Set("_name", "Review");
            added.Set("_group", "Next month");
            added.Set("Status", "Blocked");
            added.Set("Budget", 12.5);
            var build = table.Rows.Single(r => (string)r.Get("_name") == "Build");
            build.Set("_name", "Build it");
            build.Set("_group", "Later");
            build.Set("Status", "Done");
            build.Set("Owner", "[Sales]; Ann");
            build.Set("Due date", new DateTime(2024, 5, 2, 14, 30, 0));
            table.Delete(table.Rows.Single(r => (string)r.Get("_name") == "Ship"));
            await table.SaveChangesAsync(progress);

            Assert.NotEqual(0.0, added.Get("_id"));
            var reloaded = Board();
            Assert.Equal(new[] { "Build it", "Plan", "Review" }, Names(reloaded));
            var review = reloaded.Rows.Single(r => (string)r.Get("_name") == "Review");
            Assert.Equal(new object[] { "Next month", "Blocked", 12.5 }, new[] { "_group", "Status", "Budget" }.Select(review.Get));
            var buildIt = reloaded.Rows.Single(r => (string)r.Get("_name") == "Build it");
            Assert.Equal(new object[] { "Later", "Done", "[Sales]; Ann", new DateTime(2024, 5, 2, 14, 30, 0) },
                new[] { "_group", "Status", "Owner", "Due date" }.Select(buildIt.Get));
        }
    }
}
