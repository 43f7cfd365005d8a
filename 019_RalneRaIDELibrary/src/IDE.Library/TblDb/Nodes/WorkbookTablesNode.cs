/*
 * A folder node labelled "Local tables" that mirrors the imported tables of the script's catalog
 * as TableImportedNode children. On each Update it adds nodes for new tables and removes nodes
 * whose tables are gone.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
    class WorkbookTablesNode : FolderNode, IUpdateableNode
    {
        private readonly InteractiveScript script;
        private readonly EventAggregator eventAggregator;
        private readonly IDialogService dialogService;
        private readonly IExcelAccessor excelAccessor;

        public WorkbookTablesNode(InteractiveScript script, EventAggregator eventAggregator, IDialogService dialogService, IExcelAccessor excelAccessor):base("Local tables", null)
		{
			this.eventAggregator = eventAggregator;
			this.dialogService = dialogService;
			this.excelAccessor = excelAccessor;
			this.script = script;
        }

		public void Update(System.Collections.Generic.IEnumerable<CatalogItemBase> catalog)
		{
			// IsVisible is captured before repopulating, so UpdateVisibility runs only when the
			// resync actually changed it.
			var wasVisible = IsVisible;
			PopulateNodes(Nodes);
			if (wasVisible != IsVisible)
			{
				UpdateVisibility();
			}
		}

		protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
		{
			// A table matches a node when its name, with the prefix cut off, equals the node name.
			// For example, Name "xl_Sales" with Prefix "xl_" matches a node named "Sales".
			Helpers.SyncList(script.Catalog.GetImportedTables(), Nodes.OfType<TableImportedNode>(), (t, n) => (t as CatalogItemBase).Name.Substring(t.Prefix.Length) == n.Name,
				(tbl, i) => nodes.Add(new TableImportedNode(script, tbl, eventAggregator, dialogService, excelAccessor)),
				(tableNode) => nodes.Remove(tableNode));

		}
	}
}
