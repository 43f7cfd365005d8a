using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Data;
using RalneRa.Engines;
using Xunit;

namespace RalneRa.Tests.Engines
{
    public class SQLiteEngineTests
    {
        public class Customer
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        public class Order
        {
            public int Id { get; set; }
            public int CustomerId { get; set; }
            public double Amount { get; set; }
            public DateTime Date { get; set; }
        }

        public class Functions
        {
            [SQLFuncTabular]
            public IEnumerable<Customer> Numbered(string prefix, int count) =>
                Enumerable.Range(1, count).Select(i => new Customer { Id = i, Name = prefix + i });

            [SQLFunc]
            public static string Greet(string name) => "Hello " + name;
        }

        private readonly ITabular customers = TabularBuilder.Instance.FromIEnumerable(new List<Customer>
        {
            new Customer { Id = 1, Name = "Ann" }, new Customer { Id = 2, Name = "Bob" },
        }, "Customers");

        private readonly ITabular orders = TabularBuilder.Instance.FromIEnumerable(new List<Order>
        {
            new Order { Id = 10, CustomerId = 2, Amount = 5, Date = new DateTime(2021, 3, 4) },
            new Order { Id = 11, CustomerId = 1, Amount = 7, Date = new DateTime(2022, 5, 6) },
            new Order { Id = 12, CustomerId = 2, Amount = 9, Date = new DateTime(2023, 7, 8) },
        }, "Orders");

        private static async Task<SQLiteEngine> ConnectAsync(params ITabular[] tables)
        {
            var engine = await new SQLiteEngineBuilder(new ConnectionStringsDictionary(), new CredentialsResolutionStrategy(null, null))
                .WithConnectionString("Data Source=:memory:")
                .BuildAsync();
            foreach (var table in tables)
                await engine.AddTableAsync(table, default);
            return engine;
        }

        private static object[][] Values(ITabular result) => result.Rows.Select(r => result.Columns.Select(c => r[c]).ToArray()).ToArray();

        [Fact]
        public async Task Join_WithWhereOnColumn_PushesTheFilterIntoTheTabulars()
        {
            using (var engine = await ConnectAsync(customers, orders))
            {
                const string query = "select c.Name, o.Id from Customers c join Orders o on o.CustomerId = c.Id where c.Id = 2 order by o.Id";

                var result = await engine.ExecuteAsync(query, default);
                var plan = await engine.ExecuteAsync("explain query plan " + query, default);

                Assert.Equal(new[] { new object[] { "Bob", 10d }, new object[] { "Bob", 12d } }, Values(result));
                var details = plan.Rows.Select(r => (string)r.Get("detail")).ToArray();
                Assert.Contains(details, d => d.Contains("VIRTUAL TABLE INDEX 1:EqualTo(0);"));
                Assert.Contains(details, d => d.Contains("VIRTUAL TABLE INDEX 1:EqualTo(1);"));
            }
        }

        [Fact]
        public async Task DateAndTextFunctions_WorkOnTabularValues()
        {
            using (var engine = await ConnectAsync(orders))
            {
                var result = await engine.ExecuteAsync(
                    "select Year(Date), FormatDateTime(Date, 'yyyy/MM/dd'), AddYear(Date, 1), Concat('-', Id, 'x'), Compare('ab', 'AB') " +
                    "from Orders where Id = 10", default);
                var latest = await engine.ExecuteAsync("select ElementAt(-1, Amount, Date) from Orders", default);

                Assert.Equal(new object[] { 2021d, "2021/03/04", "2022-03-04T00:00:00", "10-x", 1d }, Values(result).Single());
                Assert.Equal(9d, Values(latest).Single().Single());
            }
        }

        [Fact]
        public async Task InsertUpdateDelete_ThroughTheVirtualTable_ChangeTheTabular()
        {
            using (var engine = await ConnectAsync(customers))
            {
                await engine.ExecuteAsync("insert into Customers (Id, Name) values (3, 'Cid')", default);
                await engine.ExecuteAsync("update Customers set Name = 'Bea' where Id = 2", default);
                await engine.ExecuteAsync("delete from Customers where Name = 'Ann'", default);

                Assert.Equal(new[] { new object[] { 2d, "Bea" }, new object[] { 3d, "Cid" } }, Values(customers));
            }
        }

        [Fact]
        public async Task UnpivotAndBoundDotNetMethods_ReturnRows()
        {
            using (var engine = await ConnectAsync())
            {
                await engine.BindFunctionAsync(new Functions(), typeof(Functions).GetMethod(nameof(Functions.Numbered)), default);
                await engine.BindFunctionAsync(null, typeof(Functions).GetMethod(nameof(Functions.Greet)), default);

                var unpivoted = await engine.ExecuteAsync("select name, value from unpivot('a', 1, 'b', 2)", default);
                var numbered = await engine.ExecuteAsync("select Id, Name, Greet(Name) from Numbered('n', 2)", default);

                Assert.Equal(new[] { new object[] { "a", 1d }, new object[] { "b", 2d } }, Values(unpivoted));
                Assert.Equal(new[] { new object[] { 1d, "n1", "Hello n1" }, new object[] { 2d, "n2", "Hello n2" } }, Values(numbered));
                Assert.Equal(new[] { "Numbered", "Greet" }, engine.BoundFunctions.Select(m => m.Name));
            }
        }

        [Fact]
        public async Task TableValuedFunctions_UsedTwiceInAQuery_EachCursorReadsItsOwnRows()
        {
            using (var engine = await ConnectAsync())
            {
                await engine.BindFunctionAsync(new Functions(), typeof(Functions).GetMethod(nameof(Functions.Numbered)), default);

                var unpivoted = await engine.ExecuteAsync("select a.name, b.name from unpivot('a', 1, 'b', 2) a, unpivot('c', 3) b", default);
                var numbered = await engine.ExecuteAsync("select a.Name, b.Name from Numbered('a', 1) a, Numbered('b', 2) b", default);
                // 0 and -1 have the same hash code
                var correlated = await engine.ExecuteAsync("select n.Name from (select 0 as p union all select -1) v, Numbered(v.p, 1) n", default);

                Assert.Equal(new[] { new object[] { "a", "c" }, new object[] { "b", "c" } }, Values(unpivoted));
                Assert.Equal(new[] { new object[] { "a1", "b1" }, new object[] { "a1", "b2" } }, Values(numbered));
                Assert.Equal(new[] { new object[] { "01" }, new object[] { "-11" } }, Values(correlated));
            }
        }

        [Fact]
        public async Task Script_RunsWithContextTablesAndVariables_WritingEachOutput()
        {
            var context = new AdHocDataContext();
            context.Tables.Add(orders);
            context.Variables.Add(new Variable("minAmount", 6d));
            var written = new List<(string, bool, object[][])>();
            using (var sqlite = await ConnectAsync())
            {
                var engine = new ContextBoundEngine(new PreprocessorEngine(sqlite, writeAsync: (t, n, o) =>
                {
                    written.Add((n, o, Values(t)));
                    return Task.CompletedTask;
                }), context);
                await engine.BindAsync(default);

                var result = await engine.ExecuteAsync(
                    "{int top = 1}\n{output Big!}select Id from Orders where Amount > {minAmount} order by Id\n{output Count#}select count(*) from Orders where Amount > @minAmount limit {top}", default);

                Assert.Equal(new[] { ("Big", true, new[] { new object[] { 11d }, new object[] { 12d } }), ("Count", false, new[] { new object[] { 2d } }) }, written);
                Assert.Equal(2d, Values(result).Single().Single());
            }
        }
    }
}
