/*
 * Provides the shared behaviour for SQL scripts, with subclasses supplying the dialect name, the
 * engine factory and the analyzer. Connecting wraps the dialect engine in preprocessor,
 * context-bound and shared layers, and that wrapped engine gates formatting and full analysis.
 * Analysis merges the dialect analyzer's result with errors and symbols from SQLPreprocessor,
 * whose parameters also become catalog variables. A `--` comment line at the caret becomes a GPT
 * prompt that carries the catalog schema, and the completion is written back between
 * `--<gpt_code>` markers. Duplicates share one engine and bump its reference count, and saving
 * adds any required assembly references to the project configuration.
 */
using Newtonsoft.Json;
using Torbenex;
using Torbenex.Client;
using NLog;

using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Runtime;
using RalneRa.ProjectSystem.Scripting.Common;
using RalneRa.ProjectSystem.Tools;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.Symbols;
using RalneRa.ProjectSystem.Symbols.Base;
using RalneRa.ProjectSystem.UI;
using RalneRa.Tools;
using RalneRa.Engines;
using Jot;
using Jot.Configuration.Attributes;
using StringComparer = System.StringComparer;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem
{
    public abstract class SQLScriptBase : InteractiveScript
    {

        /// <summary>
        /// Kept only so that the Analyzer property can build the analyzer lazily on first use.
        /// </summary>
        private readonly ISQLCodeSettings codeSettings;
        private IAnalyzer analyzer;

        protected abstract string SqlDialect { get; }
        public abstract string ConnectionStringCategory { get; }
        protected abstract SQLScriptBase CreateNewInstance();
        protected abstract Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken);
        protected abstract IAnalyzer GetAnalyzer(ISQLCodeSettings codeSettings);
        /// <summary>
        /// Extra system prompts appended after the schema message and before the user's request;
        /// empty by default.
        /// </summary>
        protected virtual IEnumerable<string> GptAdditionalSystemMessages => Array.Empty<string>();

        public override IEnumerable<GPTMessage> GetPromptMessages()
        {
            var selStart = this.SelectionStart;
            var contents = this.Contents;
            // Counts the newlines before the caret to get its line index, e.g. a caret just after
            // "a\nb\n" gives index 2, the third line.
            var lineIdx = contents.Substring(0, selStart).Count(c => c == '\n');
            var line = contents.Split('\n')[lineIdx].TrimStart().ToString();
            // Only a SQL comment line acts as a prompt; on any other line no messages are produced
            // and null is returned.
            if (!line.StartsWith(@"--")) return null;
            // Trim also drops the trailing '\r' that Split('\n') leaves on CRLF text.
            line = line.Substring(2).Trim();
            
            // Sends only table full names and the names of non-hidden columns, which keeps the
            // prompt small.
            var schema = from t in this.Catalog.GetAllTables()
                         select new
                         {
                             Name = t.FullName,
                             Columns = from c in t.Columns
                                       where !c.IsHidden
                                       select new { Name = c.Name }
                         };

            var messages = new List<GPTMessage> {
                new GPTMessage($"Pretend you are a function for generating SQL code (dialect: {this.SqlDialect}). Generate code for the described task.", GptMessageKinds.System),
                new GPTMessage($"Do not include explanations or descriptions.", GptMessageKinds.System),
                new GPTMessage($"Schema: {JsonConvert.SerializeObject(schema)}", GptMessageKinds.System),
            };
            // Subclass messages keep the fixed system messages first and the user's request last.
            messages.AddRange(this.GptAdditionalSystemMessages.Select(x => new GPTMessage(x, GptMessageKinds.System)));
            messages.Add(new GPTMessage(line, GptMessageKinds.User));
            return messages;
        }

        public override void ApplyCompletion(string completion)
        {
            var contents = this.Contents;
            var selStart = this.SelectionStart;
            // From the caret, `pref` keeps the rest of the current line, an optional
            // `--<gpt_code>` block starting on the next line is matched so a repeated request
            // replaces it instead of stacking, and `suf` is everything after it; Singleline lets
            // `.*` span lines.
            this.Contents = contents.Substring(0, this.SelectionStart) + Regex.Replace(contents.Substring(this.SelectionStart), @"^(?'pref'[^\r\n]*)(?'to_replace'\r\n--<gpt_code>.*--</gpt_code>(\r\n)?)?(?'suf'.*)$",
                me => $"{me.Groups["pref"].Value}\r\n--<gpt_code>\r\n{completion.Trim(new char[] { '`', ' ', '\r', '\n' })}\r\n--</gpt_code>{me.Groups["suf"].Value}", RegexOptions.Singleline);
            // Every change lies after the caret, so the saved position still points at the prompt
            // line.
            this.SelectionStart = selStart;
        }

        protected override Commenter Commenter => SQLCommenter.Instance;

        protected override Feature RequiredFeature => Features.ExternalDBConnectivity;

        /// <summary>
        /// Marked for Jot tracking, so the chosen connection is persisted and restored with the
        /// script's state.
        /// </summary>
        [Trackable]
        public string ConnectionStringName { get; set; }

        public SQLScriptBase(ISQLCodeSettings codeSettings, IProject project, IDataContextService dataContextService, ILicenseManager licenseManager, string path) : base(project, dataContextService, licenseManager, path)
        {
            this.codeSettings = codeSettings;
        }

        public IEngine Engine { get; private set; }

        internal override Task PrepareForProjectBuildAsync()
        {
            // Transient or unchanged scripts are not written; others are saved so the build reads
            // the current text.
            if (!IsTransient && HasChanges)
            {
                Save();
            }
            return base.PrepareForProjectBuildAsync();
        }

        protected sealed override InteractiveScript CreateDuplicate()
        {
            // Copies share the live engine instead of reconnecting.
            var result = CreateNewInstance();
            result.ConnectionStringName = this.ConnectionStringName;
            result.Engine = this.Engine;
            // DoConnectAsync stores a SharedEngine as Engine, so this matches directly and counts
            // the duplicate as another holder.
            this.GetEngineAs<SharedEngine>()?.IncrementRefCount();

            return result;
        }

        protected T GetEngineAs<T>() where T : IEngine
        {
            // Checks the outer engine first, then asks a wrapper to search its inner chain;
            // otherwise returns default, null for reference types.
            if (this.Engine is T e)
            {
                return e;
            }
            if (this.Engine is IEngineWrapper wrapper)
            {
                return wrapper.FindEngine<T>();
            }
            return default;
        }

        protected internal override void OnSaved()
        {
            base.OnSaved();
            // Runs after each save so the project configuration gains any references this dialect
            // needs.
            RegisterReferences();
        }

        public override async Task RenameSymbolAsync(string newName, CancellationToken cancellationToken)
        {
            var symbols = await (await this.AnalyzeAsync(default)).GetSymbolsAsync(default);
            // At most one symbol is expected under the caret; with none, or one that references
            // nothing, the text is left unchanged.
            var symbolUnderCaret = symbols.SingleOrDefault(s => s.IsSelected(SelectionStart));

            if (symbolUnderCaret?.ReferencedItem != null)
            {
                var sb = new StringBuilder(Contents);

                // Renames every occurrence of the same referenced item from the end of the text
                // backwards, so earlier start indexes stay valid: with hits at 5 and 20, editing
                // 20 first leaves 5 correct whatever the new name's length.
                symbols.Where(s => object.Equals(s.ReferencedItem, symbolUnderCaret.ReferencedItem))
                    .OrderByDescending(s => s.StartIndex)
                    .ForEach(s =>
                    {
                        sb.Remove(s.StartIndex, s.Text.Length);
                        sb.Insert(s.StartIndex, newName);
                    });

                this.Contents = sb.ToString();
            }
        }

        public override void Format()
        {
            // Formatting needs a connected engine; without one the call does nothing, and a failed
            // format leaves text and caret untouched.
            if (Engine != null)
            {
                var result = Analyzer.Format(Contents, this.SelectionStart);
                if (result.Success)
                {
                    this.Contents = result.Text;
                    this.SelectionStart = result.CaretPosition;
                }
            }
        }

        public override IAnalysis Analyze()
        {
            Analysis analysis;
            // Preprocessor parameters are added to the catalog as variables so the dialect
            // analyzer can resolve them.
            var parseResult = SQLPreprocessor.Parse(Contents);
            var parameterInfos = parseResult.Parameters.Select(p => new VariableInfo(p.Name, p.Type));
            // Without an engine or with empty text, an empty Analysis is built and only
            // preprocessor results are added.
            if (Engine != null && !string.IsNullOrEmpty(Contents))
            {

                analysis = (Analysis)Analyzer.Analyze(Contents, this.SelectionStart, this.Catalog.Union(parameterInfos));
            }
            else
            {
                analysis = new Analysis(Contents, SelectionStart);
            }

            // Union removes duplicates, so a name defined both in the context and as a parameter
            // appears once.
            var existingVariables = this.Context.Variables.Select(v => v.Name).Union(parseResult.Parameters.Select(p => p.Name));

            parseResult.Errors.ForEach(e => analysis.AddSyntaxError(new ErrorInfo(e.Segment.Position, e.Segment.Length, e.Message)));
            foreach (var outSymbol in parseResult.Symbols.OfType<PPOutputSymbol>())
            {
                // Output symbols are given the original data context's table names.
                analysis.AddSymbol(new WriterNameSymbol(outSymbol.Location.Position, outSymbol.Name, Context.OriginalDataContext.Tables.Select(t => t.Name)));
            }
            foreach (var triggerSymbols in parseResult.Symbols.OfType<PPTriggerSymbol>())
            {
                analysis.AddSymbol(new TriggerSymbol(triggerSymbols.Location.Position, triggerSymbols.Name));
            }
            foreach (var triggerSymbols in parseResult.Symbols.OfType<PPRoutineSymbol>())
            {
                analysis.AddSymbol(new RoutineSymbol(triggerSymbols.Location.Position, triggerSymbols.Name));
            }
            foreach (var varSymbol in parseResult.Symbols.OfType<PPVariableSymbol>())
            {
                // A known variable references its name prefixed with "~~"; an unknown one
                // references null.
                var referencedItem = existingVariables.SingleOptional(o => o == varSymbol.Name).Map(s => $"~~{s}").Reduce(() => (string)null);
                analysis.AddSymbol(new VariableSymbol(referencedItem, varSymbol.Location.Position, varSymbol.Name, existingVariables));
            }
            return analysis;
        }

        /// <summary>
        /// Mirrors Analyze, awaiting the dialect analyzer and passing the cancellation token to it.
        /// </summary>
        public override async Task<IAnalysis> AnalyzeAsync(CancellationToken cancellationToken)
        {
            Analysis analysis;
            var parseResult = SQLPreprocessor.Parse(Contents);
            var parameterInfos = parseResult.Parameters.Select(p => new VariableInfo(p.Name, p.Type));
            if (this.Engine != null && !string.IsNullOrEmpty(Contents))
            {
                analysis = (Analysis)await Analyzer.AnalyzeAsync(Contents, SelectionStart, this.Catalog.Union(parameterInfos), cancellationToken);
            }
            else
            {
                analysis = new Analysis(Contents, SelectionStart);
            }

            var existingVariables = this.Context.Variables.Select(v => v.Name).Union(parseResult.Parameters.Select(p => p.Name));

            parseResult.Errors.ForEach(e => analysis.AddSyntaxError(new ErrorInfo(e.Segment.Position, e.Segment.Length, e.Message)));
            foreach (var outSymbol in parseResult.Symbols.OfType<PPOutputSymbol>())
            {
                analysis.AddSymbol(new WriterNameSymbol(outSymbol.Location.Position, outSymbol.Name, this.Context.OriginalDataContext.Tables.Select(t => t.Name)));
            }
            foreach (var triggerSymbols in parseResult.Symbols.OfType<PPTriggerSymbol>())
            {
                analysis.AddSymbol(new TriggerSymbol(triggerSymbols.Location.Position, triggerSymbols.Name));
            }
            foreach (var triggerSymbols in parseResult.Symbols.OfType<PPRoutineSymbol>())
            {
                analysis.AddSymbol(new RoutineSymbol(triggerSymbols.Location.Position, triggerSymbols.Name));
            }
            foreach (var varSymbol in parseResult.Symbols.OfType<PPVariableSymbol>())
            {
                // Unlike Analyze, the referenced item here is the bare variable name, with no
                // prefix.
                var referencedItem = existingVariables.SingleOptional(o => o == varSymbol.Name).Reduce(() => (string)null);

                analysis.AddSymbol(new VariableSymbol(referencedItem, varSymbol.Location.Position, varSymbol.Name, existingVariables));
            }
            return analysis;
        }

        /// <summary>
        /// Built on first access from codeSettings and cached for the instance's lifetime.
        /// </summary>
        protected IAnalyzer Analyzer => analyzer ?? (analyzer = GetAnalyzer(codeSettings));

        protected override async Task DoConnectAsync(CancellationToken cancellationToken)
        {
            // The dialect engine is wrapped innermost; the preprocessor layer sends its writes to
            // the script context with this connection's token.
            IEngine engine = await CreateSQLEngineAsync(cancellationToken);
            engine = new PreprocessorEngine(engine, writeAsync: (t, n, o) => this.Context.WriteAsync(t, n, o, cancellationToken));
            var contextBoundEngine = new ContextBoundEngine(engine, Context);
            // Binding happens before sharing, so every holder of the SharedEngine sees a bound
            // engine.
            await contextBoundEngine.BindAsync(cancellationToken);
            engine = new SharedEngine(contextBoundEngine);
            Engine = engine;
            Engine.Disconnected += Engine_Disconnected;
        }

        /// <summary>
        /// The Antlr runtime is required by default; subclasses may override to add their own.
        /// </summary>
        public virtual HashSet<string> RequiredReferences => new HashSet<string>() { "Antlr4.Runtime.Standard.dll" };
        public virtual HashSet<string> RequiredNativeReferences => new HashSet<string>();

        private void RegisterReferences()
        {
            // Only references missing from the configuration are added, and the file is updated
            // only if at least one is missing.
            var refsToAdd = RequiredReferences
                .Where(r => !this.Project.Configuration.References.Contains(r));
            var nativeRefsToAdd = RequiredNativeReferences
                .Where(r => !this.Project.Configuration.NativeReferences.Contains(r));
            if (refsToAdd.Any() || nativeRefsToAdd.Any())
            {
                this.Project.ConfigFile.UpdateConfiguration(cfg =>
                {
                    refsToAdd.ForEach(r => cfg.References.Add(r));
                    nativeRefsToAdd.ForEach(r => cfg.NativeReferences.Add(r));
                });
            }
        }

        /// <summary>
        /// Hook with TempTablePrefix that lets a dialect name temporary tables built from context
        /// items; both default to no change.
        /// </summary>
        protected virtual string ProcessTempTableName(string tableName) => tableName;

        protected virtual string TempTablePrefix => "";

        protected override void OnSchemaChanged()
        {
            // With no catalog yet, a full refresh is started instead of patching.
            if (this.Catalog == null)
            {
                RefreshCatalogAsync();
                return;
            }
            // Drops imported tables and variable entries from the catalog, then re-adds the
            // current context items, so entries left from the old schema are replaced.
            this.Catalog = Catalog
                .Where(it => !(it is TableImportedInfo))
                .Where(it => !(it is VariableInfo))
                .Union(GetContextItems(this.TempTablePrefix, ProcessTempTableName))
                .ToList();
        }

        protected override Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
        {
            return this.Engine.ExecuteAsync(query, cancellationToken);
        }

        protected override void DoDisconnect()
        {
            if (Engine != null)
            {
                // Unsubscribes first so that a Disconnected event raised by Engine.Disconnect does
                // not call back into Disconnect.
                Engine.Disconnected -= Engine_Disconnected;
                Engine.Disconnect();
                this.Engine = null;
            }
        }

        private void Engine_Disconnected(object sender, EventArgs e)
        {
            // Lets a disconnect coming from the engine run the script's own Disconnect path.
            Disconnect();
        }
    }
}
