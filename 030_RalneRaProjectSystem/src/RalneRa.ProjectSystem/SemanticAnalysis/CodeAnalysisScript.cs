/*
 * Provides two variants of DotNetCodeAnalysisBase that differ only in how ApplyChanges publishes
 * an updated Roslyn project. The script variant reads the text of the project's single document
 * and hands that text to a callback supplied by the caller. The workspace variant makes the new
 * project the workspace's project.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using RalneRa.ProjectSystem.ProjectServices;

namespace RalneRa.ProjectSystem;

class DotNetCodeAnalysisScript(string input, int caretPosition, Document doc,
        Func<SyntaxNode, SemanticModel, int, InsightInfo?> insightInfoGetter,
        Func<SyntaxNode, SemanticModel, int, SemanticAnalysisData> semanticAnalysisDataGetter, Action<string> transform)
    : DotNetCodeAnalysisBase(input, caretPosition, doc, insightInfoGetter, semanticAnalysisDataGetter)
{
    protected override async Task ApplyChanges(Project roslynProject, CancellationToken cancellationToken)
    {
        // Single throws unless the project contains exactly one document.
        var sourceText = await roslynProject.Documents.Single().GetTextAsync(cancellationToken);
        transform(sourceText.ToString());
    }
}

class DotNetCodeAnalysis : DotNetCodeAnalysisBase
{
    private readonly IRoslynWorkspace workspace;

    public DotNetCodeAnalysis(string input, int caretPosition, Document doc,
        Func<SyntaxNode, SemanticModel, int, InsightInfo?> insightGetter,
        Func<SyntaxNode, SemanticModel, int, SemanticAnalysisData> semanticAnalysisDataGetter, IRoslynWorkspace workspace)
        : base(input, caretPosition, doc, insightGetter, semanticAnalysisDataGetter)
    {
        this.workspace = workspace;
    }

    protected override Task ApplyChanges(Project roslynProject, CancellationToken cancellationToken)
    {
        // The lambda ignores the current project it receives and returns roslynProject unchanged.
        workspace.ModifyProject(_ => roslynProject);
        return Task.CompletedTask;
    }
}
