/*
 * Tree nodes that wrap a catalog item and keep their child nodes in step with it. Update finds the
 * item again by the node's Name through the subclass's FindItem, raises Badge and ToolTip
 * notifications, and resyncs the children only if an item was found. Subclasses supply the child
 * items and build the node for each one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
  public abstract class CatalogNodeBase : NodeVM, IUpdateableNode
  {
    public CatalogItemBase Item { get; private set; }

    public override string ToolTip => Item.Description.Coallesce(Item.FullName);

    public CatalogNodeBase(CatalogItemBase item) : base(item.FullName)
    {
      this.Item = item;
    }

    protected abstract CatalogItemBase FindItem(IEnumerable<CatalogItemBase> databaseInfo, string name);

    protected virtual IEnumerable<CatalogItemBase> GetChildObjects(CatalogItemBase item) => null;

    protected virtual CatalogNodeBase CreateChildNode(CatalogItemBase child) => null;

    /// <summary>
    /// Children are matched to existing nodes by Name; a new node gets the child's position as its
    /// Order, and the last callback moves an existing node to the given position and reports
    /// whether its Order actually changed.
    /// </summary>
    protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
    {
      Helpers.SyncList(this.GetChildObjects(this.Item) ?? System.Array.Empty<CatalogItemBase>(), nodes, (c, n) => c.Name == n.Name,
        (c, i) =>
        {
          var node = this.CreateChildNode(c);
          node.Order = i;
          nodes.Add(node);
        },
        n => nodes.Remove(n), (i, n) =>
        {
          var oldOrder = n.Order;
          n.Order = i;
          return oldOrder != i;
        });
    }

    public void Update(IEnumerable<CatalogItemBase> catalog)
    {
      // Item may become null here when the catalog no longer holds the name, and the notifications
      // still fire in that case.
      this.Item = this.FindItem(catalog, this.Name);
      OnItemUpdated();
      if (this.Item != null)
        this.PopulateNodes(this.Nodes);
    }

    protected virtual void OnItemUpdated()
    {
      OnPropertyChanged(nameof(Badge));
      OnPropertyChanged(nameof(ToolTip));
    }
  }
}
