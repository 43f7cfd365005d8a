/*
 * Runs a templated SQL query through an ANTLR lexer and parser and returns what a
 * PreprocessorListener gathered as a ParseResult. The result carries SQL blocks, symbols,
 * parameters, triggers and errors. Each SQLPreprocessorBlock holds SQL text plus replacement
 * sites. Its Resolve method swaps each site's span for a SQL literal taken from caller-supplied
 * context variables, falling back to the block's parameter values. The other classes are read-only
 * records of text spans and names that this data is built from.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalneRa.Data;
using RalneRa.Tools;
using Preprocessor.Antlr;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

namespace RalneRa.Engines
{
    public static class SQLPreprocessor
    {
        /// <summary>
        /// Chains input stream, lexer, token stream and parser, with one listener object serving as
        /// both parse listener and error listener.
        /// </summary>
        public static ParseResult Parse(string query)
        {
            var stream = new AntlrInputStream(query);
            var lexer = new TQPreprocessorLexer(stream);
            var commonTokenStream = new CommonTokenStream(lexer);
            var parser = new TQPreprocessorParser(commonTokenStream);
            var prepListener = new PreprocessorListener();

            // Clearing the existing listeners drops ANTLR's default console error listener, so
            // syntax errors reach prepListener instead of being printed.
            parser.RemoveParseListeners();
            parser.RemoveErrorListeners();
            parser.AddParseListener(prepListener);
            parser.AddErrorListener(prepListener);

            // Parsing from the root rule fires the listener callbacks, so GetResult is only
            // meaningful after this call returns.
            parser.root();

            return prepListener.GetResult();
        }
    }

    /// <summary>
    /// Value is the fallback that SQLPreprocessorBlock uses when a referenced variable is absent
    /// from the context dictionary.
    /// </summary>
    public class PPParameterInfo
    {
        public PPParameterInfo(string name, System.Type type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }
        public string Name { get; }
        public System.Type Type { get; }
        public object Value { get; }
    }

    /// <summary>
    /// Pairs an error message with the span of query text it refers to.
    /// </summary>
    public class PPError
    {
        public PPError(PPSegment segment, string message)
        {
            Segment = segment;
            Message = message;
        }
        public PPSegment Segment { get; }
        public string Message { get; }
    }

    public class ParseResult
    {
        public ParseResult(string originalQuery, string routineName, RoutineKind routineKind, bool includeHaders, IEnumerable<SQLPreprocessorBlock> blocks, IEnumerable<PPSymbol> symbols, IEnumerable<PPParameterInfo> parameters, IEnumerable<string> triggers, IEnumerable<PPError> errors)
        {
            OriginalQuery = originalQuery;
            RoutineName = routineName;
            RoutineKind = routineKind;
            IncludeHaders = includeHaders;
            Blocks = blocks;
            Symbols = symbols;
            Parameters = parameters;
            Triggers = triggers;
            Errors = errors;
        }

        public RoutineKind RoutineKind { get; }
        public bool IncludeHaders { get; }
        public string RoutineName { get; }
        public IEnumerable<SQLPreprocessorBlock> Blocks { get; }
        public IEnumerable<PPSymbol> Symbols { get; }
        public IEnumerable<PPParameterInfo> Parameters { get; }
        public IEnumerable<string> Triggers { get; }
        public IEnumerable<PPError> Errors { get; }
        public string OriginalQuery { get; }
    }

    /// <summary>
    /// One SQL fragment whose replacement-site spans are offsets into Sql; the parameters
    /// dictionary supplies default values by variable name.
    /// </summary>
    public class SQLPreprocessorBlock
    {
        private readonly IEnumerable<PPReplacementSite> replacementSites;
        private readonly Dictionary<string, PPParameterInfo> parameters;

        public SQLPreprocessorBlock(string outputName, bool isPreferred, bool overwrite, string sql, IEnumerable<PPReplacementSite> replacementSites, Dictionary<string, PPParameterInfo> parameters)
        {
            OutputName = outputName;
            IsPreferred = isPreferred;
            Overwrite = overwrite;
            Sql = sql;
            this.replacementSites = replacementSites;
            this.parameters = parameters;
        }

        public string Sql { get; }
        public string OutputName { get; }
        public bool IsPreferred { get; }
        public bool Overwrite { get; }

        public string Resolve(Dictionary<string, object> contextVariables)
        {
            var sb = new StringBuilder(Sql);
            // Sites are replaced from the highest position down, because each replacement can
            // change the text length after it. For example, with sites at 5 and 20, filling the
            // site at 5 with a longer value first would shift the second site, and the remove at
            // 20 would cut the wrong characters.
            replacementSites.OrderByDescending(v => v.Segment.Position).ForEach(rs =>
            {
                sb.Remove(rs.Segment.Position, rs.Segment.Length);
                sb.Insert(rs.Segment.Position, ResolveVariable(rs, contextVariables));
            });

            return sb.ToString();
        }

        private string ResolveVariable(PPReplacementSite replacementSite, Dictionary<string, object> contextVariables)
        {
            // A site with no variable name keeps value null and renders as the literal null.
            object value = null;
            if (replacementSite.ReferencedVariableName != null)
            {
                // Context variables take precedence. The block's parameter value is used only when
                // the context has no entry, and a name found in neither throws ArgumentException.
                if (!contextVariables.TryGetValue(replacementSite.ReferencedVariableName, out value))
                {
                    PPParameterInfo parameterInfo;
                    if (parameters.TryGetValue(replacementSite.ReferencedVariableName, out parameterInfo)) 
                    {
                        value = parameterInfo.Value;
                    }
                    else
                    {
                        throw new System.ArgumentException("Variable " + replacementSite.ReferencedVariableName + " could not be resolved");
                    }
                }
            }

            return QuoteValue(value, replacementSite.SkipQuoting, replacementSite.FormatSpecifier);
        }

        private string QuoteValue(object value, bool literal, string formatSpecifier)
        {
            // The format string is applied first and turns the value into a string, using the
            // current culture. So "{0:N2}" with 3.5 may become '3.50', quoted unless SkipQuoting
            // is set. A null value formatted this way becomes an empty string rather than null.
            if (!string.IsNullOrEmpty(formatSpecifier))
            {
                value = string.Format(formatSpecifier, value);
            }

            if (value == null)
            {
                return "null";
            }

            // Strings are wrapped in single quotes with embedded quotes doubled, so it's becomes
            // 'it''s'. The literal flag skips both steps and affects only strings.
            if (value is string && !literal)
            {
                return $"'{((string)value).Replace("'", "''")}'";
            }

            // DateTime values are quoted whatever the literal flag says.
            if(value is System.DateTime)
            {
                var dt = (System.DateTime)value;
                return $"'{dt:s}'";  // ISO 8601
            }

            // Booleans become 1 or 0 rather than SQL true/false keywords.
            if(value is bool)
            {
                bool boolValue = (bool)value;

                if (!boolValue)
                    return "0";

                return "1";
            }

            // Formattable values such as numbers use the invariant culture, so 1.5 always prints
            // with a dot. Any other type falls back to ToString.
            return value is System.IFormattable formattable ? formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : value.ToString();
        }
    }

    /// <summary>
    /// Marks a span of a block's Sql to be replaced during Resolve. A null ReferencedVariableName
    /// yields null there.
    /// </summary>
    public class PPReplacementSite
    {
        public PPReplacementSite(PPSegment segment, string referencedVariableName, bool skipQuoting, string formatSpecifier)
        {
            Segment = segment;
            ReferencedVariableName = referencedVariableName;
            SkipQuoting = skipQuoting;
            FormatSpecifier = formatSpecifier;
        }
      
        public PPSegment Segment { get; }
        public string ReferencedVariableName { get; }
        public bool SkipQuoting { get; }
        public string FormatSpecifier { get; }
    }

    public class PPVariableReference
    {
        public PPVariableReference(PPSegment segment, string variableName, bool skipQuoting)
        {
            Segment = segment;
            VariableName = variableName;
            SkipQuoting = skipQuoting;
        }
        public PPSegment Segment { get; }
        public string VariableName { get; }
        public bool SkipQuoting { get; }
    }

    public class PPOutputSymbol : PPSymbol
    {
        public PPOutputSymbol(PPSegment location, string name) : base(location, name)
        {
        }
    }

    public class PPTriggerSymbol : PPSymbol
    {
        public PPTriggerSymbol(PPSegment location, string name) : base(location, name)
        {
        }
    }

    public class PPVariableSymbol : PPSymbol
    {
        public PPVariableSymbol(PPSegment location, string name) : base(location, name)
        {
        }
    }

    public class PPRoutineSymbol : PPSymbol
    {
        public PPRoutineSymbol(PPSegment location, string name) : base(location, name)
        {
        }
    }

    /// <summary>
    /// Base for the named symbols the parser records, each with the span where it appears.
    /// </summary>
    public abstract class PPSymbol
    {
        public PPSymbol(PPSegment location, string name)
        {
            Location = location;
            Name = name;
        }

        public PPSegment Location { get; }
        public string Name { get; }
    }

    /// <summary>
    /// Character offset and length inside a query or block text. Resolve uses them directly as
    /// StringBuilder indices, so they must lie within Sql.
    /// </summary>
    public class PPSegment
    {
        public PPSegment(int location, int length)
        {
            Position = location;
            Length = length;
        }
        public int Position { get; }
        public int Length { get; }
    }
}
