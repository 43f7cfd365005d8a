using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Data;
using RalneRa.Engines;
using Xunit;

namespace RalneRa.Tests.Engines
{
    // Runs against the PostgreSQL and MariaDB servers that .ci/run starts on loopback.
    public class DatabaseServerEngineTests
    {
        internal static readonly string PostgresConnectionString = Environment.GetEnvironmentVariable("RALNERA_TEST_POSTGRES")
            ?? "Host=127.0.0.1;Port=5432;Username=ralnera;Password=ralnera;Database=ralnera";

        internal static readonly string MariaDbConnectionString = Environment.GetEnvironmentVariable("RALNERA_TEST_MARIADB")
            ?? "Server=127.0.0.1;Port=3306;User Id=ralnera;Password=ralnera;Database=ralnera;SslMode=None";

        public class Sale
        {
            public string Region { get; set; }
            public double Amount { get; set; }
            public DateTime Day { get; set; }
        }

        private readonly ITabular sales = TabularBuilder.Instance.FromIEnumerable(new List<Sale>
        {
            new Sale { Region = "North", Amount = 5, Day = new DateTime(2024, 1, 2) },
            new Sale { Region = "South", Amount = 7.5, Day = new DateTime(2024, 1, 3) },
            new Sale { Region = "North", Amount = 1, Day = new DateTime(2024, 1, 4) },
        }, "Sales");

        private static object[][] Values(ITabular result) => result.Rows.Select(r => result.Columns.Select(c => r[c]).ToArray()).ToArray();

        [Fact]
        public async Task Postgres_QueriesAnAddedTabular()
        {
            using (var engine = await new PostgresEngineBuilder(new ConnectionStringsDictionary(), new CredentialsResolutionStrategy(null, null)).WithConnectionString(PostgresConnectionString).BuildAsync())
            {
                await engine.AddTableAsync(sales, default);
                var result = await engine.ExecuteAsync("select \"Region\", sum(\"Amount\") as total, max(\"Day\") as last from \"Sales\" group by \"Region\" order by 1", default);

                Assert.Equal(new[] { "Region", "total", "last" }, result.Columns.Select(c => c.Name));
                Assert.Equal(new[] { new object[] { "North", 6d, new DateTime(2024, 1, 4) }, new object[] { "South", 7.5, new DateTime(2024, 1, 3) } }, Values(result));
            }
        }

        [Fact]
        public async Task Postgres_ATableThatFailsToBeAdded_IsNotListed_AndItsNameCanBeAddedAgain()
        {
            using (var engine = await new PostgresEngineBuilder(new ConnectionStringsDictionary(), new CredentialsResolutionStrategy(null, null)).WithConnectionString(PostgresConnectionString).BuildAsync())
            {
                // a column without a name: the table is never created
                await Assert.ThrowsAnyAsync<Exception>(() => engine.AddTableAsync(TabularBuilder.Instance.From(new Dictionary<string, object> { [""] = 1.0 }, "Sales"), default));
                // a NUL character in a text: the table is created, its row refused
                await Assert.ThrowsAnyAsync<Exception>(() => engine.AddTableAsync(TabularBuilder.Instance.From(new Dictionary<string, object> { ["Region"] = "a\0b" }, "Sales"), default));
                Assert.Empty(engine.Tables);

                await engine.AddTableAsync(sales, default);
                Assert.Equal(3, Convert.ToInt32(Values(await engine.ExecuteAsync("select count(*) from \"Sales\"", default)).Single().Single()));
            }
        }

        [Fact]
        public async Task MariaDb_QueriesAnAddedTabular()
        {
            var connectionStrings = new ConnectionStringsDictionary();
            connectionStrings.SetConnectionString("MySQL", "test", MariaDbConnectionString);
            using (var engine = await new MySqlEngineBuilder(connectionStrings, new CredentialsResolutionStrategy(null, null)).WithConnectionStringName("test").BuildAsync())
            {
                await engine.AddTableAsync(sales, default);
                var result = await engine.ExecuteAsync("select Region, sum(Amount) as total, max(Day) as last from Sales group by Region order by 1", default);

                Assert.Equal(new[] { new object[] { "North", 6d, new DateTime(2024, 1, 4) }, new object[] { "South", 7.5, new DateTime(2024, 1, 3) } }, Values(result));
            }
        }
    }
}
