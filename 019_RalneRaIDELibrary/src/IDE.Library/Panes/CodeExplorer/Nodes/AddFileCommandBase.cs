/*
 * Base for commands that add a file under a code-folder node: a subclass's CreateFile makes the
 * file, and DoExecute then reveals, selects and activates that file's node.
 */
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeExplorer.Commands;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

internal abstract class AddFileCommandBase(CodeFolderNode node, IDialogService dialogService) 
    : ContextCommandWithErrorNotification(dialogService)
{
    protected readonly CodeFolderNode node = node;

    protected ProjectWithScripting Project => node.Project; 

    protected sealed override void DoExecute() 
        => CreateFile().Do(cf =>
            {
                node.Update();
                // Update must run first so the new file has a node; Single throws if no node or
                // several nodes match.
                var newFileNode = node.GetNodesRecursive(false).OfType<CodeFileNode>().Single(x => x.Document == cf);

                newFileNode.GetAncestors().ForEach(n => n.IsExpanded = true);
                newFileNode.IsSelected = true;
                newFileNode.Activate();
            }
        );

    protected abstract Option<CodeFile> CreateFile();
}
