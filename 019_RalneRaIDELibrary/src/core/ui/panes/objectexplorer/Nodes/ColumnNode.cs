/*
 * Tree node for a table column, shown with a column icon and its type name as a badge, for example
 * "(Int32)". When updated it looks the column up again in its containing catalog node rather than
 * in the catalog it is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Resources;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
  internal class ColumnNode : CatalogNodeBase
  {
    public ColumnNode(ColumnInfo column) : base(column)
    {
    }

    public override object Image => ResourcesHelperIDE.DisplayedColumnsUri;

    public override object Badge => "(" + ((ColumnInfo) this.Item).TypeName + ")";


    /// <summary>
    /// This reads the containing node's current Item, so the result reflects whatever that node
    /// holds at the time. It matches on FullName, and SingleOrDefault throws if two columns share
    /// one.
    /// </summary>
    protected override CatalogItemBase FindItem(IEnumerable<CatalogItemBase> catalog, string name) =>
      (FindContainingCatalogItem(this.Parent).Item as ITabularInfo).Columns.SingleOrDefault(c => c.FullName == name);

    /// <summary>
    /// This walks up through any FolderNode parents to the nearest CatalogNodeBase, and throws on
    /// any other kind of ancestor.
    /// </summary>
    private CatalogNodeBase FindContainingCatalogItem(NodeVM node) =>
      node switch
      {
        CatalogNodeBase n => n,
        FolderNode => this.FindContainingCatalogItem(node.Parent),
        _ => throw new Exception(
          "Column nodes should be directly inside a CatalogNode or nested inside one in a folder node")
      };
  }
}
