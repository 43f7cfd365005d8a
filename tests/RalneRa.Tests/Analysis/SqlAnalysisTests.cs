using System.Linq;
using RalneRa.Lang.MsSql;
using RalneRa.Lang.SQLite;
using RalneRa.ProjectSystem;
using Xunit;

namespace RalneRa.Tests.Analysis
{
    // The SQL analyzers as the scripts call them: SQLiteScript's SQLiteAnalyzer(settings, "") and MsSQLScript's MsSqlAnalyzer(settings, "dbo").
    public class SqlAnalysisTests
    {
        internal class CodeSettings : ISQLCodeSettings
        {
            public FormatterKeywordCase FormatterKeywordCase { get; set; } = FormatterKeywordCase.Uppercase;
            public bool AutoAliasTables { get; set; }
        }

        private static readonly CatalogItemBase[] catalog =
        {
            new TableInfo("dbo", "customers", null, new[] { new ColumnInfo("id", "integer"), new ColumnInfo("name", "text") }),
            new TableInfo("dbo", "orders", null, new[] { new ColumnInfo("id", "integer"), new ColumnInfo("customer_id", "integer") }),
            new FunctionScalar("", "twice", new[] { new ParameterInfo("a", "any"), new ParameterInfo("b", "any") }, new ColumnInfo("result", "any")),
        };

        private static IAnalysis Sqlite(string sql, int? caret = null) => new SQLiteAnalyzer(new CodeSettings(), "").Analyze(sql, caret ?? sql.Length, catalog);

        private static IAnalysis MsSql(string sql, int? caret = null) => new MsSqlAnalyzer(new CodeSettings(), "dbo").Analyze(sql, caret ?? sql.Length, catalog);

        private static string[] Completions(IAnalysis analysis) =>
            analysis.GetCodeCompletionsAsync(default).Result.Where(c => c.Type != SymbolType.Keyword).Select(c => c.DisplayText).OrderBy(t => t).ToArray();

        private static string[] Errors(IAnalysis analysis) =>
            analysis.GetErrorsAsync(default).Result.Where(e => e.Length > 0).Select(e => $"{e.Position}+{e.Length} {e.Message}").ToArray();

        private static string[] Segments(IAnalysis analysis) =>
            analysis.GetSegmentGroupsAsync(default).Result.Select(g => string.Join(",", g.Segments.Select(s => s.Position))).OrderBy(s => s).ToArray();

        [Fact]
        public void Sqlite_CompletesTablesAndColumns_ReportsUnknownTables_GivesInsight_Formats_AndMatchesBrackets()
        {
            Assert.Equal(new[] { "dbo.customers", "dbo.orders" }, Completions(Sqlite("select * from ")));
            Assert.Equal(new[] { "id", "name" }, Completions(Sqlite("select c. from customers c", 9)));
            Assert.Equal(new[] { "14+6 Undefined symbol" }, Errors(Sqlite("select * from nosuch")));

            var insight = Sqlite("select twice(1, 2) from customers", 16).GetInsightInfoAsync(default).Result;
            Assert.Equal("twice", insight.Functions.Single().Name);
            Assert.Equal(1, insight.CurrentParameterIndex);

            Assert.Equal($"SELECT{Nl}\tid{Nl}FROM{Nl}\tcustomers{Nl}WHERE{Nl}\tid >= 1", new SQLiteAnalyzer(new CodeSettings(), "").Format("select id from customers where id >= 1", 0).Text);
            Assert.Equal("select id from t", new SQLiteAnalyzer(new CodeSettings { FormatterKeywordCase = FormatterKeywordCase.Lowercase }, "").Format("SELECT id FROM t", 0).Text.Replace(Nl + "\t", " ").Replace(Nl, " "));

            Assert.Equal(new[] { "16,35", "21,28", "7,13" }, Segments(Sqlite("select (1 + 2), case when 1 then 2 end from customers", 0)));
        }

        [Fact]
        public void MsSql_CompletesTablesColumnsVariablesAndCtes_ReportsUnknownNames_AndFormatsNestedStatements()
        {
            Assert.Equal(new[] { "dbo.customers", "dbo.orders" }, Completions(MsSql("select * from ")));
            Assert.Equal(new[] { "id", "name" }, Completions(MsSql("select c. from customers c", 9)));
            Assert.Equal(new[] { "14+6 Undefined symbol" }, Errors(MsSql("select * from nosuch")));
            Assert.Equal(new[] { "27+2 Undefined symbol" }, Errors(MsSql("declare @x int; select @x, @y from customers")));
            Assert.Contains("@x", Completions(MsSql("declare @x int; select @x, @y from customers", 28)));

            const string cte = "with x as (select id from customers) select x.id from x";
            Assert.Empty(Errors(MsSql(cte)));
            Assert.Equal(new[] { "id" }, Completions(MsSql(cte, 48)));
            Assert.Equal(1, MsSql("select twice(1, 2) from customers", 16).GetInsightInfoAsync(default).Result.CurrentParameterIndex);
            Assert.Contains("16,39", Segments(MsSql("select (1 + 2), case when 1 = 1 then 2 end from [customers]", 0)));

            var formatted = new MsSqlAnalyzer(new CodeSettings(), "dbo").Format("if 1 = 1 begin select id from customers where id >= 1 end", 0);
            Assert.True(formatted.Success);
            Assert.Equal($"IF 1 = 1{Nl}BEGIN{Nl}SELECT{Nl}\tid{Nl}FROM{Nl}\tcustomers{Nl}WHERE{Nl}\tid >= 1 END", formatted.Text);
        }

        private static readonly string Nl = System.Environment.NewLine;
    }
}
