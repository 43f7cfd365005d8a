using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Rename;
using RalneRa.Debugger;
using RalneRa.ProjectSystem.ProjectServices;
using Torbenex.Client;

namespace RalneRa.ProjectSystem
{
    public abstract class RoslynCodeFile : CodeFile
    {
        protected RoslynCodeFile(IProject project, IRoslynWorkspace workspace, string path, ILicenseManager licenseManager, IBreakpointStore breakpointStore)
            : base(project, path)
        {
            Workspace = workspace;
            Breakpoints = new FileBreakpointsCollection(breakpointStore, this);
        }

        public override IFileBreakpointsCollection Breakpoints { get; }

        protected IRoslynWorkspace Workspace { get; }

        protected abstract InsightInfo GetInsightsInfo(SyntaxNode tree, SemanticModel model, int caretPosition);

        protected abstract SemanticAnalysisData PopulateSemanticAnalysis(SyntaxNode tree, SemanticModel model, int caretPosition);

        public override IAnalysis Analyze() =>
            new DotNetCodeAnalysis(Contents, SelectionStart, Workspace.GetDocument(this), GetInsightsInfo, PopulateSemanticAnalysis, Workspace);

        public override async Task RenameSymbolAsync(string newName, CancellationToken cancellationToken = default)
        {
            var document = Workspace.GetDocument(this);
            var symbol = await SymbolFinder.FindSymbolAtPositionAsync(await document.GetSemanticModelAsync(cancellationToken), SelectionStart, document.Project.Solution.Workspace, cancellationToken);
            if (symbol == null)
                return;
            var solution = await Renamer.RenameSymbolAsync(document.Project.Solution, symbol, new SymbolRenameOptions(), newName, cancellationToken);
            Workspace.ModifyProject(_ => solution.GetProject(document.Project.Id));
        }

        /// <summary>
        /// The file and line where the symbol at the caret is declared, when it is declared in the project.
        /// </summary>
        public override async Task<ItemLineData> FindCurrentSymbolDefinitionAsync()
        {
            var document = Workspace.GetDocument(this);
            var symbol = await SymbolFinder.FindSymbolAtPositionAsync(await document.GetSemanticModelAsync(), SelectionStart, document.Project.Solution.Workspace);
            var location = symbol?.OriginalDefinition.Locations.FirstOrDefault(l => l.IsInSource);
            if (location == null)
                return null;
            var position = location.GetMappedLineSpan().StartLinePosition;
            return new ItemLineData(Workspace.GetItem(document.Project.GetDocument(location.SourceTree)), position.Line, position.Character, true);
        }
    }
}
