/*
 * Base tree node for a project item: it shows the item's name, icon, extension badge and path, and
 * offers Delete and Rename commands. It asks for confirmation before a subclass's DoDelete runs.
 */
using System.ComponentModel;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.Tools.NodeCommands;
using System.Windows.Forms;
using NLog;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

internal abstract class ProjectItemNode : NodeVM
{
    private readonly IDialogService dialogService;

    public ProjectItemNode(ProjectItem moduleItem, IDialogService dialogService) : base(moduleItem.Name)
    {
        Item = moduleItem;
        this.dialogService = dialogService;
        
        ContextCommands.Add(new DeleteCommand(this));
        ContextCommands.Add(new RenameCommand(this));
        
        // Follows the item's Path, so a rename or move made anywhere refreshes the name shown in
        // the tree.
        Item.PropertyChanged += Item_PropertyChanged;
    }

    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Item.Path))
        {
            OnNameUpdated(Item.Name);
        }
    }

    public ProjectItem Item { get; }

    public override object Image => Item.GetLogoUri();
    public override object Badge => "." + Item.Extension;
    public override string ToolTip => Item.Path;

    public override bool CanDelete() => true;

    /// <summary>
    /// Sealed so every item node asks for confirmation before deleting; subclasses supply only
    /// DoDelete, which runs only on a Yes answer.
    /// </summary>
    public sealed override void Delete()
    {
        const string message = "Are you sure?";
        var result = dialogService.ShowDialogYN(message, "Confirm delete");
        if (result)
        {
            DoDelete();
        }
    }

    protected abstract void DoDelete();
}
