/*
 * Tree node for a project content file that the app has no editor for: it can be renamed or
 * deleted, but not moved or activated.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.Tools.NodeCommands;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

//Anything that isn't DCX or any other extension supported by this app.
internal class NonCodeFileNode(ProjectItem item, IDialogService dialogService) 
    : ProjectItemNode(item, dialogService)
{
    public override bool CanMove(NodeVM proposedParent) => false;
    public override bool CanRename() => true;
    public override bool CanActivate() => false;
    public override bool CanDelete() => true;

    protected override void DoDelete() => Item.Project.RemoveContentItem(Item);
    /// <summary>
    /// The new path comes from PathResolver.ChangeName on the current path, and the project then
    /// moves the item to that path.
    /// </summary>
    protected override void DoRename(string oldName, string newName) 
        => Item.Project.MoveContentItem(Item, Item.Project.PathResolver.ChangeName(Item.Path, newName));
}
