/*
 * Compiles and runs the editor's C# script text in memory and offers editor features (go to
 * definition, rename, format, analysis) over it. A Roslyn AdhocWorkspace holds one script-kind
 * submission project with a single document; CreateProject rebuilds it, and every change to
 * Contents is pushed into it. Execution emits the compilation to memory, loads it, calls the
 * script factory with the globals object and turns the result into an ITabular. That work runs on
 * a dedicated thread whose synchronization context tracks the pool threads of script
 * continuations, so cancellation can abort both.
 */
using Jot;
using Torbenex.Client;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Rename;
using Microsoft.CodeAnalysis.Text;
using Microsoft.Win32;
using DiffMatchPatch;
using Newtonsoft.Json;
using NLog;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.CodeAnalysis;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.ProjectServices.Implementation;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Tools;
using static RalneRa.Tools.DebugHelpers;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TypeInfo = Microsoft.CodeAnalysis.TypeInfo;

namespace RalneRa.ProjectSystem
{
    public abstract class CSScriptBase : InteractiveScript
    {
		/// <summary>
		/// Installed as the script thread's context, so script awaits post their continuations
		/// here; each runs on a recorded pool thread that Abort can reach, and posts after Abort
		/// are dropped.
		/// </summary>
		private class AbortableSyncContext : SynchronizationContext {
			private List<Thread> threads = new List<Thread>();
			private bool aborted;

			/// <summary>
			/// Re-installs this context on the pool thread so nested awaits in the callback also
			/// come back here, and keeps the thread in the list only while the callback runs.
			/// </summary>
			public override void Post(SendOrPostCallback d, object state) {
				if (aborted)
					return;
				// A failure to queue the work item is swallowed, so that callback simply never
				// runs.
				try {
					ThreadPool.QueueUserWorkItem(_ => {
						threads.Add(Thread.CurrentThread);
						SetSynchronizationContext(this);
						d(state);
						threads.Remove(Thread.CurrentThread);
					});
				}
				catch {
				}
			}

			/// <summary>
			/// The flag is set first so no new work is queued while the recorded threads are being
			/// aborted.
			/// </summary>
			public void Abort() {
				aborted = true;
				threads.ForEach(t => t.Abort());
			}
		}

		private NLog.ILogger logger = NLog.LogManager.GetLogger("CSScript");
		/// <summary>
		/// Used both as the document name and its file path; runtime errors are mapped back to the
		/// script by matching this path.
		/// </summary>
		private const string scriptRoslynFilePath = "script.csx";

		/// <summary>
		/// Replaced together with scriptDocumentId by CreateProject; both stay null until the first
		/// CreateProject, so RoslynDocument is null before connect.
		/// </summary>
		private Microsoft.CodeAnalysis.Workspace workspace;
		private DocumentId scriptDocumentId;
		private readonly IdentifierService identifierService = new (QuoteMethod.Square, Array.Empty<string>(), ".*");

		private readonly IDataContextService dataContextService;
		private readonly IShadowFileAccessor shadowFileAccessor;
		private readonly IProjectAssemblyLoader assemblyLoader;
		private readonly Unity.IUnityContainer unityContainer;
		private readonly IReferencesCollection referencesCollection;

		/// <summary>
		/// Supplies the globals instance passed to the script factory; its runtime type is also the
		/// project's host object type, which is what the script compiles against.
		/// </summary>
		protected abstract object GetGlobals();

		public override IdentifierService IdentifierService => identifierService;

		protected override Commenter Commenter => CSharpCommenter.Instance;

		public CSScriptBase(IProject project, IReferencesCollection referencesCollection, IDataContextService dataContextService, IShadowFileAccessor shadowFileAccessor, IProjectAssemblyLoader assemblyLoader, Unity.IUnityContainer unityContainer, ILicenseManager licenseManager, string path = null)
			: base(project, dataContextService, licenseManager, path)
		{
            IncludeHiddenColumns = true;
			this.dataContextService = dataContextService;
			this.shadowFileAccessor = shadowFileAccessor;
			this.assemblyLoader = assemblyLoader;
			this.unityContainer = unityContainer;
			this.referencesCollection = referencesCollection;
		}

		public override Task<ItemLineData> FindCurrentSymbolDefinitionAsync() => FindSymbolDefinition(this, SelectionStart);

		/// <summary>
		/// Resolves the symbol under the caret, then uses only the first location of its original
		/// definition; metadata-only or unmappable locations give null.
		/// </summary>
		private async Task<ItemLineData> FindSymbolDefinition(CSScriptBase codeFile, int caretPosition)
        {
			var semanticModel = await RoslynDocument.GetSemanticModelAsync();
			var symbol = await SymbolFinder.FindSymbolAtPositionAsync(semanticModel, caretPosition, workspace);
			if (symbol == null)
				return null;

			return symbol.OriginalDefinition.Locations.Take(1).SingleOptional().Map(l => {
				if (l.IsInSource) {
					var lineSpan = l.GetMappedLineSpan();
					if (lineSpan.IsValid)
						return new ItemLineData(codeFile, lineSpan.StartLinePosition.Line, lineSpan.StartLinePosition.Character, true);
				}
				return null;
			}).Reduce(() => null);
		}

        /// <summary>
        /// Builds the workspace at once and rebuilds it whenever the project configuration changes,
        /// so references and resolvers follow the project.
        /// </summary>
        protected override Task DoConnectAsync(CancellationToken cancellationToken) {
			CreateProject();
			Project.ConfigurationChanged += Project_ConfigurationChanged;
			return Task.CompletedTask;
        }

		void Project_ConfigurationChanged(object sender, EventArgs e) => CreateProject();

		/// <summary>
		/// Requires CreateProject to have run; returns the updated document, or throws if the
		/// workspace rejects the change.
		/// </summary>
		Microsoft.CodeAnalysis.Document SetRoslynDocument(string value) {
			Microsoft.CodeAnalysis.Document doc = RoslynDocument.WithText(SourceText.From(value, Encoding.UTF8, SourceHashAlgorithm.Sha1));
			if (workspace.TryApplyChanges(doc.Project.Solution))
				return doc;
			else throw new InvalidOperationException();
		}

        /// <summary>
        /// Rebuilds the project on every run, so each emitted assembly gets a fresh unique name
        /// before it is loaded; this blocks on Roslyn tasks and is meant to run on ExecuteAsync's
        /// thread.
        /// </summary>
        private ITabular Execute(string query)
        {
            CreateProject();
			SetRoslynDocument(query);

			logger.Debug("Executing query: " + query);

			var compilation = RoslynDocument.Project.GetCompilationAsync().Result;

			using var stream = new MemoryStream();
			using var pdbStream = new MemoryStream();

			// The script source is embedded in the PDB under the document's path, so loaded
			// symbols let stack frames name script.csx and its lines for the error handler below.
			var codeBytes = Encoding.UTF8.GetBytes(query);
			var embeddedTexts = new EmbeddedText[] {
				EmbeddedText.FromSource(RoslynDocument.FilePath,SourceText.From(codeBytes, codeBytes.Length, Encoding.UTF8, SourceHashAlgorithm.Sha1, throwIfBinaryDetected: false, canBeEmbedded: true))
			};


			var result = compilation.Emit(stream, pdbStream: pdbStream, embeddedTexts: embeddedTexts);
			if (result.Success)
			{
				try
				{
					var assembly = Assembly.Load(stream.ToArray(), pdbStream.ToArray());
					(assemblyLoader as ProjectAssemblyLoader).RegisterAssembly(assembly);					
					OnOutputAssemblyLoaded(assembly, stream.ToArray());

					// The script compiles into a type named Script whose static factory takes one
					// submission array; its first slot holds the globals object.
					var type = assembly.GetType("Script");
					var factory = type.GetMethod("<Factory>");

					// Creates script instance
					object res = ((Task<object>)factory.Invoke(null, new object[] { new object[] { GetGlobals(), null } })).Result;
					OnExecuted(res);

					// Any other result is wrapped by TabularBuilder; counting the rows forces lazy
					// results to run here, on the script thread, inside this try and under
					// cancellation, rather than later in the caller.
					var tabular = res as ITabular ?? TabularBuilder.Instance.From(res, null);
					tabular.Rows.Count();
					return tabular;
				}
				catch (Exception ex)
				{
					// Only stack lines whose path is the script document become errors; the column
					// is 0 and the flag false because only the line is known.
					var originalException = ex.InnermostException();
					throw new DocumentProcessingException(originalException.GetErrorLines().Where(err => err.Path == scriptRoslynFilePath).Select(err => new CodeFileErrorInfo(err.Line, 0, false, originalException.Message, this)), ex);
				}
			}
			else throw new DocumentProcessingException(
				result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => {
					var lineSpan = d.Location.GetLineSpan();
					return new CodeFileErrorInfo(lineSpan.StartLinePosition.Line, lineSpan.StartLinePosition.Character, true, d.GetMessage(), this);
				}).ToList(), null);
		}

		/// <summary>
		/// Hook called with the loaded assembly and its raw bytes before the script instance is
		/// created.
		/// </summary>
		protected virtual void OnOutputAssemblyLoaded(Assembly assembly, byte[] bytes)
		{
		}

		/// <summary>
		/// Hook that receives the raw script result before it is converted to a tabular.
		/// </summary>
		protected virtual void OnExecuted(object res)
		{
		}

		/// <summary>
		/// Runs Execute on its own named thread, with result and exception passed back through
		/// captured locals; the caller polls every 2 ms and rethrows the thread's exception only
		/// after the thread has ended.
		/// </summary>
		protected override async Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
		{
			ITabular result = null;
			Exception exception = null;

			var context = new AbortableSyncContext();

			var thread = new Thread(() =>
			{
				try
				{
					SynchronizationContext.SetSynchronizationContext(context);
					result = Execute(query);
				}
				catch (Exception e)
				{
					exception = e;
				}

				return;
			})
			{
				Name = "CS_Script_Thread"
			};

			thread.Start();

			while(thread.IsAlive)
            {
				await Task.Delay(2);

				if (cancellationToken.IsCancellationRequested)
				{
					// Aborts the script thread and every pool thread running script continuations,
					// then lets subclasses react before reporting cancellation.
					thread.Abort();
					context.Abort();
					OnCancelled();
					throw new OperationCanceledException();					
				}
			}

			if (exception != null)
				throw exception;

			return result;
		}

		/// <summary>
		/// Hook called after the abort and before OperationCanceledException is thrown.
		/// </summary>
		protected virtual void OnCancelled()
		{
		}

		Microsoft.CodeAnalysis.Document RoslynDocument => workspace?.CurrentSolution.GetDocument(scriptDocumentId);

		/// <summary>
		/// Format "n" gives 32 hex digits with no dashes, of which the first 9 are kept, e.g. Name
		/// "Report" gives "Report.3f2a9c1b0".
		/// </summary>
		protected string GenerateUniqueName() => $"{Name}.{Guid.NewGuid().ToString("n").Substring(0, 9)}";

		/// <summary>
		/// Creates a fresh workspace each time and sets this.workspace only once the change
		/// applies; the project is a script-kind submission using the project's resolvers, the
		/// references from GetReferences and the globals type as host object, with warnings CS1701
		/// and CS1702 suppressed.
		/// </summary>
		protected void CreateProject()
		{
			var workspace = new AdhocWorkspace();

			var comp = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, usings: Usings());
			string assemblyName = GenerateUniqueName();

			var projectId = ProjectId.CreateNewId();
			var scriptProject = ProjectInfo.Create(
				projectId,
				VersionStamp.Create(),
				name: assemblyName,
				assemblyName: assemblyName,
				language: LanguageNames.CSharp,
				compilationOptions: comp.WithSourceReferenceResolver(new QSScriptSourceReferenceResolver(Project))
					.WithMetadataReferenceResolver(new QSSscriptMetadataReferenceResolver(Project, shadowFileAccessor))
					.WithSpecificDiagnosticOptions(new Dictionary<string, ReportDiagnostic>() {
						{"CS1701", ReportDiagnostic.Suppress},
						{"CS1702", ReportDiagnostic.Suppress},
					}),
				parseOptions: new CSharpParseOptions(LanguageVersion.Latest, DocumentationMode.Parse, SourceCodeKind.Script),
				metadataReferences: GetReferences(),
				isSubmission: true,
				hostObjectType: GetGlobals().GetType()
			);

			// The document starts from the current Contents; later edits arrive through
			// SetRoslynDocument.
			var scriptDocument = workspace.AddProject(scriptProject).AddDocument(scriptRoslynFilePath, SourceText.From(Contents, Encoding.UTF8, SourceHashAlgorithm.Sha1), filePath: scriptRoslynFilePath);
			scriptDocumentId = scriptDocument.Id;

			if (workspace.TryApplyChanges(scriptDocument.Project.Solution)) {
				this.workspace = workspace;
				return;
			}
			else throw new Exception("This should never happen");
		}

		/// <summary>
		/// Before connect there is no Roslyn document, so a plain Analysis is returned; otherwise
		/// two tree-walker callbacks run over the syntax tree at the caret, and Update is passed in
		/// for applying edits.
		/// </summary>
		public override IAnalysis Analyze()
		{
			if (RoslynDocument == null)
				return new Analysis(Contents, SelectionStart, null);

			return new DotNetCodeAnalysisScript(Contents, SelectionStart, RoslynDocument,
				(tree, m, caretPosition) => { var sa = new TreeWalkerInsightsCS(m, caretPosition, false); sa.Visit(tree); return sa.GetInsightInfo(); },
				(tree, m, caretPosition) => {
					var sa = new TreeWalkerCS(m, caretPosition);
					sa.Visit(tree);
					return sa.GetResult();
				},
				Update
			);
		}


		public override Task<IAnalysis> AnalyzeAsync(CancellationToken cancellationToken) => Task.FromResult(Analyze());

		/// <summary>
		/// Syncs the document to Contents first, so the semantic model matches the editor text,
		/// then takes the renamed text from the single document of the single project.
		/// </summary>
		public override async Task RenameSymbolAsync(string newName, CancellationToken cancellation)
		{
			var document = SetRoslynDocument(Contents);
			var semModel = await document.GetSemanticModelAsync();
			var smb = await SymbolFinder.FindSymbolAtPositionAsync(semModel, SelectionStart, document.Project.Solution.Workspace, CancellationToken.None);
			var solution = await Renamer.RenameSymbolAsync(document.Project.Solution, smb, newName, document.Project.Solution.Workspace.Options, CancellationToken.None);
			var text = await solution.Projects.Single().Documents.Single().GetTextAsync();
			Update(text.ToString());
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			// Keeps the Roslyn document in step with the editor text; the id check skips this
			// before CreateProject has run.
			if (propertyName == nameof(Contents) && scriptDocumentId != null) {
				SetRoslynDocument(Contents);
			}
			base.OnPropertyChanged(propertyName);
		}

		public override void Format()
		{
			var newText = Formatter.FormatAsync(SetRoslynDocument(Contents)).Result.GetTextAsync().Result;
			Update(newText.ToString());
		}

		/// <summary>
		/// Maps the caret through a diff of old and new text: for "a=1;" with caret 4 and new text
		/// "a = 1;", the diffs insert two spaces before it, so the caret moves to 6. Contents is
		/// set first, which also updates the Roslyn document.
		/// </summary>
		void Update(string newText)
		{
			var oldCaret = SelectionStart;
			var dmp = new diff_match_patch();
			var diffs = dmp.diff_main(Contents, newText);
			var newCaret = dmp.diff_xIndex(diffs, oldCaret);

			Contents = newText;
			SelectionStart = newCaret;
		}

		protected override void DoDisconnect()
		{
			// Disposes the workspace through the current document; does nothing if there is none.
			RoslynDocument?.Project.Solution.Workspace.Dispose();
			Project.ConfigurationChanged -= Project_ConfigurationChanged;
		}

		/// <summary>
		/// Global usings for every script; the last entry names a type, as in this file's own using
		/// static.
		/// </summary>
		public IEnumerable<string> Usings()
		{
			yield return "System";
			yield return "System.Linq";
			yield return "System.Collections.Generic";
			yield return "System.Threading.Tasks";
			yield return "RalneRa.Apps.Contract";
			yield return "RalneRa.Data";
			yield return "RalneRa.Tools.DebugHelpers";
		}

		protected virtual IEnumerable<ManagedReference> GetManagedReferences(IReferencesCollection referencesCollection)
		{
			return referencesCollection.GetReferences(true, true, true, true, true, false);
		}

		/// <summary>
		/// Collects references into a set so duplicates are dropped, then adds the assembly that
		/// contains ProjectBase so scripts can see it.
		/// </summary>
		private IEnumerable<Microsoft.CodeAnalysis.MetadataReference> GetReferences()
		{
			var refs = GetManagedReferences(referencesCollection).Select(r => r.ToMetadataReference()).ToHashSet();
			refs.Add(Tools.AssemblyHelper.GetReference(new Uri(typeof(ProjectBase).Assembly.Location).LocalPath));
			return refs;
		}
	}
}
