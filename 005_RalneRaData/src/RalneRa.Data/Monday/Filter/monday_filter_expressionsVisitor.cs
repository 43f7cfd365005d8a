using System.CodeDom.Compiler;
using Antlr4.Runtime.Misc;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.CLSCompliant(false)]
public interface Imonday_filter_expressionsVisitor<Result> : Antlr4.Runtime.Tree.IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.root"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRoot([NotNull] monday_filter_expressionsParser.RootContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.filter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFilter([NotNull] monday_filter_expressionsParser.FilterContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.comparison"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitComparison([NotNull] monday_filter_expressionsParser.ComparisonContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.col_name"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitCol_name([NotNull] monday_filter_expressionsParser.Col_nameContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.binary_operator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBinary_operator([NotNull] monday_filter_expressionsParser.Binary_operatorContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.boolean_operator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitBoolean_operator([NotNull] monday_filter_expressionsParser.Boolean_operatorContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.set_operator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSet_operator([NotNull] monday_filter_expressionsParser.Set_operatorContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.literal_array"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLiteral_array([NotNull] monday_filter_expressionsParser.Literal_arrayContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="monday_filter_expressionsParser.literal_value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLiteral_value([NotNull] monday_filter_expressionsParser.Literal_valueContext context);
}
