#pragma warning disable 0162
#pragma warning disable 0219
#pragma warning disable 1591
#pragma warning disable 419

using System;
using System.Diagnostics;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using DFA = Antlr4.Runtime.Dfa.DFA;
using Antlr4.Runtime.Tree;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
[System.Diagnostics.DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class TQPreprocessorParserBaseListener : ITQPreprocessorParserListener {
	public virtual void EnterRoot([NotNull] TQPreprocessorParser.RootContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.root"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRoot([NotNull] TQPreprocessorParser.RootContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.trivia"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTrivia([NotNull] TQPreprocessorParser.TriviaContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.trivia"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTrivia([NotNull] TQPreprocessorParser.TriviaContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.queryDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterQueryDeclaration([NotNull] TQPreprocessorParser.QueryDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.queryDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitQueryDeclaration([NotNull] TQPreprocessorParser.QueryDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.commandDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCommandDeclaration([NotNull] TQPreprocessorParser.CommandDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.commandDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCommandDeclaration([NotNull] TQPreprocessorParser.CommandDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.eventName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEventName([NotNull] TQPreprocessorParser.EventNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.eventName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEventName([NotNull] TQPreprocessorParser.EventNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.functionDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFunctionDeclaration([NotNull] TQPreprocessorParser.FunctionDeclarationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.functionDeclaration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFunctionDeclaration([NotNull] TQPreprocessorParser.FunctionDeclarationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.paramName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParamName([NotNull] TQPreprocessorParser.ParamNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.paramName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParamName([NotNull] TQPreprocessorParser.ParamNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.parameterList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParameterList([NotNull] TQPreprocessorParser.ParameterListContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.parameterList"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParameterList([NotNull] TQPreprocessorParser.ParameterListContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.section"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSection([NotNull] TQPreprocessorParser.SectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.section"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSection([NotNull] TQPreprocessorParser.SectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.outputRef"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOutputRef([NotNull] TQPreprocessorParser.OutputRefContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.outputRef"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOutputRef([NotNull] TQPreprocessorParser.OutputRefContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.outputOverwriteFlag"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOutputOverwriteFlag([NotNull] TQPreprocessorParser.OutputOverwriteFlagContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.outputOverwriteFlag"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOutputOverwriteFlag([NotNull] TQPreprocessorParser.OutputOverwriteFlagContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.outputRefName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOutputRefName([NotNull] TQPreprocessorParser.OutputRefNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.outputRefName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOutputRefName([NotNull] TQPreprocessorParser.OutputRefNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.code"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCode([NotNull] TQPreprocessorParser.CodeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.code"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCode([NotNull] TQPreprocessorParser.CodeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.variableDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariableDecl([NotNull] TQPreprocessorParser.VariableDeclContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.variableDecl"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariableDecl([NotNull] TQPreprocessorParser.VariableDeclContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.variableRef"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariableRef([NotNull] TQPreprocessorParser.VariableRefContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.variableRef"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariableRef([NotNull] TQPreprocessorParser.VariableRefContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.formatSpecifier"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFormatSpecifier([NotNull] TQPreprocessorParser.FormatSpecifierContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.formatSpecifier"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFormatSpecifier([NotNull] TQPreprocessorParser.FormatSpecifierContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.routineName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRoutineName([NotNull] TQPreprocessorParser.RoutineNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.routineName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRoutineName([NotNull] TQPreprocessorParser.RoutineNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.paramDef"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParamDef([NotNull] TQPreprocessorParser.ParamDefContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.paramDef"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParamDef([NotNull] TQPreprocessorParser.ParamDefContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterType([NotNull] TQPreprocessorParser.TypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.type"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitType([NotNull] TQPreprocessorParser.TypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="TQPreprocessorParser.literalValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLiteralValue([NotNull] TQPreprocessorParser.LiteralValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="TQPreprocessorParser.literalValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLiteralValue([NotNull] TQPreprocessorParser.LiteralValueContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
