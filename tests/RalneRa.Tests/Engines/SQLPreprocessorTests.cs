using System.Collections.Generic;
using System.Linq;
using RalneRa.Engines;
using Xunit;

namespace RalneRa.Tests.Engines
{
    public class SQLPreprocessorTests
    {
        [Fact]
        public void Parse_FunctionScript_GivesRoutineParametersAndQuotedSubstitutions()
        {
            var result = SQLPreprocessor.Parse("{function Totals(int year = 2020, string region = \"O'Hara\", float rate = 1.5)}\r\n" +
                                               "select * from Sales where Year = {year} and Region = {region} and Rate = {=rate|\"{0:0.00}\"}");

            Assert.Empty(result.Errors);
            Assert.Equal(RoutineKind.Function, result.RoutineKind);
            Assert.Equal("Totals", result.RoutineName);
            Assert.False(result.IncludeHaders);
            Assert.Equal(new object[] { 2020, "O'Hara", 1.5f }, result.Parameters.Select(p => p.Value));
            Assert.Equal(new[] { typeof(int), typeof(string), typeof(float) }, result.Parameters.Select(p => p.Type));
            var block = Assert.Single(result.Blocks);
            Assert.Equal("select * from Sales where Year = 2020 and Region = 'O''Hara' and Rate = 1.50",
                block.Resolve(new Dictionary<string, object>()));
            Assert.Equal("select * from Sales where Year = 2021 and Region = 'North' and Rate = 0.25",
                block.Resolve(new Dictionary<string, object> { ["year"] = 2021, ["region"] = "North", ["rate"] = 0.25 }));
        }

        [Fact]
        public void Parse_HandlerScript_GivesTriggersAndOutputBlocks()
        {
            var result = SQLPreprocessor.Parse("{handler(Workbook_Open, Sheet_Change)}\n" +
                                               "{output Totals#!}select 1 as a -- {not a directive}\n" +
                                               "{output Details}select '{x}' as b");

            Assert.Equal(RoutineKind.Trigger, result.RoutineKind);
            Assert.Equal(new[] { "Workbook_Open", "Sheet_Change" }, result.Triggers);
            Assert.Equal(new[] { "Workbook_Open", "Sheet_Change" }, result.Symbols.OfType<PPTriggerSymbol>().Select(s => s.Name));
            Assert.Equal(new[] { ("Totals", true, true, "select 1 as a -- {not a directive}\n"), ("Details", false, false, "select '{x}' as b") },
                result.Blocks.Select(b => (b.OutputName, b.IsPreferred, b.Overwrite, b.Resolve(new Dictionary<string, object>()))));
        }

        [Fact]
        public void Parse_SyntaxError_IsReportedAtItsPosition()
        {
            var query = "{query(int top = )}select 1";

            var error = Assert.Single(SQLPreprocessor.Parse(query).Errors);

            Assert.Equal(query.IndexOf(')'), error.Segment.Position);
            Assert.StartsWith("Syntax error", error.Message);
        }
    }
}
