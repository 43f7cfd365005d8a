using Microsoft.CodeAnalysis;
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
        }

        protected IRoslynWorkspace Workspace { get; }

        protected abstract InsightInfo GetInsightsInfo(SyntaxNode tree, SemanticModel model, int caretPosition);

        protected abstract SemanticAnalysisData PopulateSemanticAnalysis(SyntaxNode tree, SemanticModel model, int caretPosition);
    }
}
