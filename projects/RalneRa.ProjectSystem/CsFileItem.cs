using Microsoft.CodeAnalysis;
using RalneRa.Debugger;
using RalneRa.ProjectSystem.CodeAnalysis;
using RalneRa.ProjectSystem.ProjectServices;
using Torbenex.Client;

namespace RalneRa.ProjectSystem
{
    public class CsFileItem : RoslynCodeFile
    {
        public const string FileExtension = "cs";

        protected override Commenter Commenter => CSharpCommenter.Instance;

        public CsFileItem(IProject project, IRoslynWorkspace workspace, string path, ILicenseManager licenseManager, IBreakpointStore breakpointStore)
            : base(project, workspace, path, licenseManager, breakpointStore)
        {
        }

        protected override InsightInfo GetInsightsInfo(SyntaxNode tree, SemanticModel model, int caretPosition)
        {
            var treeWalker = new TreeWalkerInsightsCS(model, caretPosition, false);
            treeWalker.Visit(tree);
            return treeWalker.GetInsightInfo();
        }

        protected override SemanticAnalysisData PopulateSemanticAnalysis(SyntaxNode tree, SemanticModel model, int caretPosition)
        {
            var treeWalker = new TreeWalkerCS(model, caretPosition);
            treeWalker.Visit(tree);
            return treeWalker.GetResult();
        }
    }
}
