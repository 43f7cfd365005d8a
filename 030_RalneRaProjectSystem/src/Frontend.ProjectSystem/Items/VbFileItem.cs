/*
 * Specializes a Roslyn-backed code file for the "vb" extension by supplying the VB commenter and
 * the VB tree walkers. Both overrides follow the same pattern: build a walker from the semantic
 * model and the caret position, visit the syntax tree, then read the walker's result.
 */
using Jot.Configuration;
using Microsoft.CodeAnalysis;
using RalneRa.Debugger;
using RalneRa.ProjectSystem.CodeAnalysis;
using RalneRa.ProjectSystem.ProjectServices;
using Torbenex.Client;

namespace RalneRa.ProjectSystem
{
    public class VbFileItem : RoslynCodeFile
    {
        public const string FileExtension = "vb";

        protected override Commenter Commenter => VBCommenter.Instance;

        public VbFileItem(IProject project, IRoslynWorkspace workspace, string path, ILicenseManager licenseManager, IBreakpointStore breakpointStore)
            : base(project, workspace, path, licenseManager, breakpointStore)
        {
        }

        protected override InsightInfo GetInsightsInfo(SyntaxNode tree, SemanticModel model, int caretPosition)
        {
            // The insight is only read after the walk has finished, since the walker gathers its
            // data during Visit.
            var treeWalker = new TreeWalkerInsightsVB(model, caretPosition);
            treeWalker.Visit(tree);
            return treeWalker.GetInsight();
        }

        protected override SemanticAnalysisData PopulateSemanticAnalysis(SyntaxNode tree, SemanticModel model, int caretPosition)
        {
            // GetResult is called after Visit has traversed the whole tree, so the returned data
            // reflects every node that was visited.
            var treeWalker = new TreeWalkerVB(model, caretPosition);
            treeWalker.Visit(tree);
            return treeWalker.GetResult();
        }
    }
}
