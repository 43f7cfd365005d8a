using System;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

namespace RalneRa.Data.Monday.Filter;

public static class FilterFormulaHelper
{
    public static string RemapColumnNames(string formula, Dictionary<string, string> namesMap)
    {
        var inputStream = new AntlrInputStream(formula);
        var lexer = new monday_filter_expressionsLexer(inputStream);
        var commonTokenStream = new CommonTokenStream(lexer);
        var parser = new monday_filter_expressionsParser(commonTokenStream);
        parser.AddErrorListener(FilterSyntaxErrorListener.Instance);

        var visitor = new RenameColumnsVisitor(namesMap, true);
        var result = visitor.Visit(parser.filter());
        return result?.ToString();
    }

    internal static string ToFilterString(string formula)
    {
        var inputStream = new AntlrInputStream(formula);
        var lexer = new monday_filter_expressionsLexer(inputStream);
        var commonTokenStream = new CommonTokenStream(lexer);
        var parser = new monday_filter_expressionsParser(commonTokenStream);
        parser.AddErrorListener(FilterSyntaxErrorListener.Instance);

        var visitor = new FormulaToRulesVisitor();
        return visitor.Visit(parser.filter()).ToString();
    }
}

public enum ComparisonOperator
{
    GreaterThan,
    GreaterThanOrEquals,
    LowerThan,
    LowerThanOrEqual,
    IsEmpty,
    IsNotEmpty,
    AnyOf,
    NotAnyOf,
    ContainsText,
    NotContainsText
}

public enum FormulaOperator
{
    And,
    Or
}

public class Rule
{
    public Rule(string column, IEnumerable<string> compare_values, ComparisonOperator op)
    {
        Column = column;
        Compare_Values = compare_values;
        Op = op;
    }

    public string Column { get; }
    public IEnumerable<string> Compare_Values { get; }
    public ComparisonOperator Op { get; }

    public override string ToString()
    {
        return $"{{ column_id: \"{Column}\", compare_value:[{string.Join(",", Compare_Values)}], operator: {ToStringOp(Op)} }}";
    }

    private string ToStringOp(ComparisonOperator op)
    {
        return System.Text.RegularExpressions.Regex.Replace(op.ToString(), "([a-z])([A-Z])", "$1_$2").ToLower();
    }
}

public class FilterFormula
{
    public FilterFormula(IReadOnlyCollection<Rule> comparisons, FormulaOperator op)
    {
        Rules = comparisons;
        Op = op;
    }

    public IReadOnlyCollection<Rule> Rules { get; }
    public FormulaOperator Op { get; }

    public override string ToString() =>
        $"{{ rules: [{string.Join(", ", Rules)}], operator: {Op.ToString().ToLower()} }}";
}

class FormulaToRulesVisitor : monday_filter_expressionsBaseVisitor<object>
{
    public override object VisitFilter([NotNull] monday_filter_expressionsParser.FilterContext context)
    {
        var op = FormulaOperator.Or;

        if (context.K_AND().Count() > 0)
        {
            op = FormulaOperator.And;
        }

        var results = context.comparison().Select(VisitComparison);

        return new FilterFormula(results.Cast<Rule>().AsReadonly(), op);
    }

    public override object VisitLiteral_array([NotNull] monday_filter_expressionsParser.Literal_arrayContext context)
    {
        return context.GetText();
    }

    public override object VisitLiteral_value([NotNull] monday_filter_expressionsParser.Literal_valueContext context)
    {
        return context.GetText();
    }

    public override object VisitComparison([NotNull] monday_filter_expressionsParser.ComparisonContext context)
    {
        var col = context.col_name().GetText();

        if (context.binary_operator() != null)
        {
            var literal = context.literal_value().GetText();
            var op = context.binary_operator().GetText().ToUpper();

            switch (op)
            {
                case ">":
                    return new Rule(col, new[] { literal }, ComparisonOperator.GreaterThan);
                case ">=":
                    return new Rule(col, new[] { literal }, ComparisonOperator.GreaterThanOrEquals);
                case "<":
                    return new Rule(col, new[] { literal }, ComparisonOperator.LowerThan);
                case "<=":
                    return new Rule(col, new[] { literal }, ComparisonOperator.LowerThanOrEqual);
                case "==":
                case "=":
                    if (literal == "null")
                    {
                        return new Rule(col, new string[] { }, ComparisonOperator.IsEmpty);
                    }

                    return new Rule(col, new[] { literal }, ComparisonOperator.AnyOf);
                case "!=":
                    if (literal == "null")
                    {
                        return new Rule(col, new string[] { }, ComparisonOperator.IsNotEmpty);
                    }

                    return new Rule(col, new[] { literal }, ComparisonOperator.NotAnyOf);
                case "CONTAINS":
                    return new Rule(col, new[] { literal }, ComparisonOperator.ContainsText);
                case "NOTCONTAINS":
                    return new Rule(col, new[] { literal }, ComparisonOperator.NotContainsText);
                default:
                    throw new NotImplementedException();
            }
        }

        var strings = context.literal_array().literal_value().Select(x => x.GetText().Trim('\"')).Select(x => $"\"{x}\"");

        var set_op = context.set_operator().GetText().ToUpper();

        switch (set_op)
        {
            case "IN":
                return new Rule(col, strings, ComparisonOperator.AnyOf);
            case "NOTIN":
                return new Rule(col, strings, ComparisonOperator.NotAnyOf);
            default:
                throw new NotImplementedException();
        }
    }
}

class RenameColumnsVisitor : monday_filter_expressionsBaseVisitor<string>
{
    private readonly Dictionary<string, string> columnNameMappings;
    private readonly bool ignoreErrors;

    public RenameColumnsVisitor(Dictionary<string, string> columnNameMappings, bool ignoreErrors)
    {
        this.columnNameMappings = columnNameMappings;
        this.ignoreErrors = ignoreErrors;
    }

    public override string VisitTerminal(ITerminalNode node)
    {
        return node.ToString();
    }

    protected override bool ShouldVisitNextChild(IRuleNode node, string currentResult)
    {
        return true;
    }

    protected override string AggregateResult(string aggregate, string nextResult)
    {
        if (aggregate == null)
        {
            return nextResult;
        }

        if (nextResult == null)
        {
            return aggregate;
        }

        return aggregate + " " + nextResult;
    }

    public override string VisitCol_name([NotNull] monday_filter_expressionsParser.Col_nameContext context)
    {
        var col = context.GetText();
        if (columnNameMappings.TryGetValue(col, out var mapped))
        {
            return mapped;
        }
        if (ignoreErrors)
        {
            return col;
        }
        throw new ArgumentException($"Invalid column name '{col}'");
    }
}
