/*
 * Walks an ANTLR parse tree of a preprocessor script and collects what later stages need: the
 * routine name and kind, typed parameter definitions with default values, trigger names, output
 * sections and the variable references inside them. Each section is opened by EnterSection, which
 * starts a fresh list of replacement sites, and EnterCode then records where the section's code
 * begins. The reference handlers add sites relative to that start, and ExitSection turns the
 * section into a block. Symbols and errors keep absolute positions in the script. The same object
 * also collects syntax errors, and GetResult packages everything once the walk is done.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using RalneRa.Engines;

namespace Preprocessor.Antlr
{
    /// <summary>
    /// Acts both as the tree listener and as the parser's error listener, so syntax errors and
    /// semantic errors end up in one list.
    /// </summary>
    public class PreprocessorListener : TQPreprocessorParserBaseListener, IAntlrErrorListener<IToken>
    {
        private List<PPError> errors = new List<PPError>();
        private List<PPSymbol> symbols = new List<PPSymbol>();
        private List<SQLPreprocessorBlock> blocks = new List<SQLPreprocessorBlock>();

        /// <summary>
        /// Keyed by parameter name, so a second definition of the same name replaces the first.
        /// </summary>
        private Dictionary<string, PPParameterInfo> parameterDefinitions =
            new Dictionary<string, PPParameterInfo>();

        private List<string> triggers = new List<string>();
        private string routineName;
        private bool isAsync = false;
        private RoutineKind kind;
        private bool includeHeaders;

        /// <summary>
        /// Belongs to the section being walked; EnterSection swaps in a new list, so each block
        /// gets only its own sites.
        /// </summary>
        private List<PPReplacementSite> replacementSites = new List<PPReplacementSite>();

        private string query;

        public override void ExitRoot([NotNull] TQPreprocessorParser.RootContext context)
        {
            base.ExitRoot(context);
            query = context.GetText();
        }

        public override void ExitParamDef([NotNull] TQPreprocessorParser.ParamDefContext context)
        {
            base.ExitParamDef(context);
            // The parameter is also added as a replacement site with no name and the flag set,
            // covering the whole definition text relative to the code start. Its symbol uses the
            // absolute position of the name.
            var paramName = context.paramName().GetText();

            var valueStr = context.literalValue().GetText();
            // When the type is absent, ParseType receives null and falls back to object. An
            // unknown type name throws ArgumentException out of the tree walk.
            var type = ParseType(context.type()?.GetText());
            parameterDefinitions[paramName] = new PPParameterInfo(paramName, type, ParseValue(valueStr, type));
            replacementSites.Add(new PPReplacementSite(
                new PPSegment(context.Start.StartIndex - replacementSiteOffset, context.GetText().Length), null,
                true, null));
            symbols.Add(new PPVariableSymbol(
                new PPSegment(context.paramName().Start.StartIndex, paramName.Length), paramName));
            return;
        }

        public override void ExitQueryDeclaration([NotNull] TQPreprocessorParser.QueryDeclarationContext context)
        {
            base.ExitQueryDeclaration(context);
            kind = RoutineKind.Query;
        }

        public override void ExitRoutineName([NotNull] TQPreprocessorParser.RoutineNameContext context)
        {
            base.ExitRoutineName(context);
            // Single quotes are removed from the stored name, but the symbol's length is taken
            // from the untrimmed text, so it still covers the quotes.
            routineName = context.GetText().Trim('\'');
            symbols.Add(new PPRoutineSymbol(
                new PPSegment(context.Start.StartIndex, context.GetText().Length), routineName));
        }

        public override void ExitFunctionDeclaration([NotNull] TQPreprocessorParser.FunctionDeclarationContext context)
        {
            base.ExitFunctionDeclaration(context);
            kind = RoutineKind.Function;
            // Headers are included only when the FUNCTIONH keyword token is present.
            includeHeaders = context.K_FUNCTIONH() != null;
        }

        public override void ExitCommandDeclaration([NotNull] TQPreprocessorParser.CommandDeclarationContext context)
        {
            base.ExitCommandDeclaration(context);

            kind = RoutineKind.Command;
        }

        /// <summary>
        /// Intended to be called after the walk. The parameter values are drawn from the
        /// dictionary, so only the last definition of each name is included.
        /// </summary>
        public ParseResult GetResult()
        {
            return new ParseResult(query, routineName, kind, includeHeaders, blocks, symbols,
                parameterDefinitions.Values, triggers, errors);
        }

        public override void ExitVariableRef([NotNull] TQPreprocessorParser.VariableRefContext context)
        {
            base.ExitVariableRef(context);

            var varname = context.IDENTIFIER().GetText().Trim('\'');

            // The site's start is relative to replacementSiteOffset, so for a reference at
            // absolute index 120 in code starting at 100, the site starts at 20. The flag is set
            // when an EQ token is present, and the format specifier has its double quotes removed.
            replacementSites.Add(new PPReplacementSite(
                new PPSegment(context.Start.StartIndex - replacementSiteOffset, context.GetText().Length), varname,
                context.EQ() != null, context.formatSpecifier()?.GetText().Trim('"')));
            symbols.Add(new PPVariableSymbol(
                new PPSegment(context.IDENTIFIER().Symbol.StartIndex, varname.Length), varname));
        }

        public override void ExitOutputRef([NotNull] TQPreprocessorParser.OutputRefContext context)
        {
            base.ExitOutputRef(context);

            // Checks the kind recorded by the declaration handlers that have already exited. The
            // symbol is still recorded after the error.
            if (kind == RoutineKind.Function || kind == RoutineKind.Query)
            {
                errors.Add(new PPError(
                    new PPSegment(context.Start.StartIndex, context.Stop.StopIndex - context.Start.StartIndex + 1),
                    $"Output directives are not allowed in a script that declares a {kind}."));
            }
            

            var outputName = context.outputRefName().GetText();
            symbols.Add(new PPOutputSymbol(
                new PPSegment(context.outputRefName().Start.StartIndex, outputName.Length), outputName));
        }

        public override void ExitEventName([NotNull] TQPreprocessorParser.EventNameContext context)
        {
            base.ExitEventName(context);
            var triggerName = context.GetText().Trim('\'');
            triggers.Add(triggerName);
            symbols.Add(new PPTriggerSymbol(
                new PPSegment(context.Start.StartIndex, context.GetText().Length), triggerName));
        }

        /// <summary>
        /// Set when a code rule is entered and read by the reference and parameter handlers while
        /// they run.
        /// </summary>
        private int replacementSiteOffset;

        public override void EnterSection([NotNull] TQPreprocessorParser.SectionContext context)
        {
            base.EnterSection(context);
            replacementSites = new List<PPReplacementSite>();
        }

        public override void EnterCode([NotNull] TQPreprocessorParser.CodeContext context)
        {
            base.EnterCode(context);
            replacementSiteOffset =context.Start.StartIndex;
        }


        public override void ExitSection([NotNull] TQPreprocessorParser.SectionContext context)
        {
            base.ExitSection(context);
            // Each optional part of the output reference is null-checked, so a section without one
            // yields a null name and both flags false. Its code text is null when there is no code
            // rule. The block receives this section's site list and the listener's shared
            // parameter dictionary.
            blocks.Add(new SQLPreprocessorBlock(context.outputRef()?.outputRefName()?.IDENTIFIER()?.GetText()
                    .Trim('\''),
                context.outputRef()?.outputRefName()?.OUTPUT_PRIORITY_MARKER() != null,
                context.outputRef()?.outputOverwriteFlag() != null,
                context.code()?.GetText(), replacementSites, parameterDefinitions));
        }

        public void SyntaxError(TextWriter output, IRecognizer recognizer, IToken offendingSymbol, int line,
            int charPositionInLine, string msg,
            RecognitionException e)
        {
            var context = offendingSymbol.Text;
            // At end of input, the error gets zero length so it does not point past the text.
            if (offendingSymbol.Type == TokenConstants.EOF)
            {
                context = string.Empty;
            }

            errors.Add(new PPError(new PPSegment(offendingSymbol.StartIndex, context.Length), "Syntax error: " + msg));
        }


        /// <summary>
        /// Converts a literal to the declared type. Numbers use invariant culture, and strings and
        /// dates must be wrapped in double quotes. For the untyped case, a quoted value becomes a
        /// string, true or false in any letter case becomes a bool, and anything else is parsed as
        /// double, so 42 becomes 42.0. An empty value returns null.
        /// </summary>
        static object ParseValue(string value, Type desiredType)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            if (desiredType == typeof(int))
                return int.Parse(value, CultureInfo.InvariantCulture);
            if (desiredType == typeof(float))
                return float.Parse(value, CultureInfo.InvariantCulture);
            if (desiredType == typeof(DateTime))
                return DateTime.Parse(TrimString(value));
            if (desiredType == typeof(bool))
                return bool.Parse(value);
            if (desiredType == typeof(string))
                return TrimString(value);
            if (desiredType == typeof(object))
            {
                if (value.StartsWith("\"") && value.EndsWith("\""))
                    return TrimString(value);
                if (value.ToLower() == "true" || value.ToLower() == "false")
                    return bool.Parse(value);
                return double.Parse(value, CultureInfo.InvariantCulture);
            }

            throw new ArgumentException($"Sorry, I don't know how to handle type {desiredType}");
        }

        /// <summary>
        /// Removes one double quote from each end, so the literal "abc" becomes abc. An unquoted
        /// value throws FormatException.
        /// </summary>
        static string TrimString(string strWithQuotes)
        {
            if (strWithQuotes.StartsWith("\"") && strWithQuotes.EndsWith("\""))
                return strWithQuotes.Substring(1, strWithQuotes.Length - 2);
            throw new FormatException("Not a quoted string!");
        }

        /// <summary>
        /// Matching ignores case, so INT and Int both map to int. The names var and $ mean untyped
        /// (object).
        /// </summary>
        Type ParseType(string typeStr)
        {
            if (string.IsNullOrEmpty(typeStr))
                return typeof(object);
            switch (typeStr.ToLower())
            {
                case "int":
                    return typeof(int);
                case "string":
                    return typeof(string);
                case "float":
                    return typeof(float);
                case "bool":
                    return typeof(bool);
                case "datetime":
                    return typeof(DateTime);
                case "var":
                case "$":
                case "":
                    return typeof(object);
                default:
                    throw new ArgumentException($"Invalid type name '{typeStr}'");
            }
        }
    }
}
