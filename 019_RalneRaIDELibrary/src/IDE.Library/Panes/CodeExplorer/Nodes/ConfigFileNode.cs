/*
 * Tree node for a project's configuration file: it behaves like any code-file node, except that it
 * can be deleted but never renamed.
 */
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Model;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

internal class ConfigFileNode(Workspace2 workspace, ProjectConfigFile document, IDialogService dialogService) 
    : CodeFileNode(workspace, document, dialogService)
{
    public override bool CanDelete() => true;
    public override bool CanRename() => false;
}
