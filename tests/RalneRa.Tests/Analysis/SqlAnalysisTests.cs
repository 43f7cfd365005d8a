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
    
        [Fact]
        public void Sqlite_ResolvesNamesInTheirScopes_AliasesHideTables_AndDefinitionsCarryTheirColumns()
        {
            Assert.Equal(new[] { "7+2 Ambiguous: id, id" }, Errors(Sqlite("select id from customers join orders on customers.id = orders.customer_id")));
            Assert.Empty(Errors(Sqlite("select name from customers c where exists (select 1 from orders o where o.customer_id = c.id)")));
            Assert.Empty(Errors(Sqlite("select name from customers union select customer_id from orders")));
            Assert.Equal(new[] { "7+9 Undefined symbol", "17+2 Undefined symbol" }, Errors(Sqlite("select customers.id from customers c")));
            Assert.Empty(Errors(Sqlite("select x.n, x.i from (select name n, id as i from customers) x")));
            Assert.Empty(Errors(Sqlite("with recursive r(n) as (select 1 union select n + 1 from r) select n from r")));
            Assert.Equal(new[] { "59+4 Undefined symbol" }, Errors(Sqlite("create table t as select id from customers; select t.id, t.name from t")));

            var expand = Sqlite("select x.* from (select * from customers) x", 10).GetCodeCompletionsAsync(default).Result.Single();
            Assert.Equal(new SourceTextChangeInfo(7, 3, "x.id, x.name"), expand.Changes.Single());
        }

        [Fact]
        public void MsSql_UpdateAndDeleteTargets_Variables_TableVariables_TempTables_AndCursors()
        {
            Assert.Empty(Errors(MsSql("update c set name = 'x' from customers c where c.id = 1; delete o from orders o join customers c on c.id = o.customer_id")));
            Assert.Equal(new[] { "18+4 Undefined symbol", "7+6 Undefined symbol" }, Errors(MsSql("update nosuch set name = 'x'")));
            Assert.Equal(new[] { "24+2 Symbol already defined in line 1" }, Errors(MsSql("declare @x int; declare @x int; set @x = 1")));
            Assert.Equal(new[] { "47+1 Undefined symbol" }, Errors(MsSql("declare @t table (a int, b int); select t.a, t.c from @t t")));
            Assert.Equal(new[] { "45+4 Undefined symbol" }, Errors(MsSql("select id into #t from customers; select id, name from #t")));
            Assert.Empty(Errors(MsSql("create table #u (a int); insert into #u (a) select id from customers; select a from #u")));
            Assert.Equal(new[] { "61+1 Undefined symbol" }, Errors(MsSql("declare c cursor for select id from customers; open c; close d")));
            Assert.Equal(new[] { "customers", "dbo.customers", "id", "name", "twice" }, Completions(MsSql("select * from customers where ")));
        }
    }
}
