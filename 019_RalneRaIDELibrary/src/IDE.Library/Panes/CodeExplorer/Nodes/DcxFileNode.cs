/*
 * Tree node for a DCX file item; it adds nothing to the code-file node behaviour.
 */
using RalneRa.Apps.Contract;
using RalneRa.Model;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

internal class DcxFileNode(Workspace2 workspace, DcxFileItem document, IDialogService dialogService) 
    : CodeFileNode(workspace, document, dialogService)
{
}
