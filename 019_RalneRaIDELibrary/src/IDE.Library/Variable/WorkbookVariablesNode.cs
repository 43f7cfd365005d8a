/*
 * A folder node labelled "Local variables" that mirrors the variables of the script's catalog as
 * VariableNode children. On each Update it adds nodes for new variables and removes nodes for
 * variables that are gone.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
    class WorkbookVariablesNode : FolderNode, IUpdateableNode
    {
        private readonly InteractiveScript script;
        private readonly EventAggregator eventAggregator;
        private readonly IDialogService dialogService;
        private readonly IExcelAccessor excelAccessor;

		public WorkbookVariablesNode(InteractiveScript script, EventAggregator eventAggregator, IDialogService dialogService, IExcelAccessor excelAccessor) : base("Local variables", null)
		{
			this.dialogService = dialogService;
			this.excelAccessor = excelAccessor;
			this.script = script;
			this.eventAggregator = eventAggregator;
		}

		public void Update(System.Collections.Generic.IEnumerable<CatalogItemBase> catalog)
		{
			// IsVisible is captured before repopulating, so UpdateVisibility runs only when the
			// resync changed it.
			var wasVisible = IsVisible;
			PopulateNodes(Nodes);
			if (wasVisible != IsVisible)
			{
				UpdateVisibility();
			}
		}

		protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
		{
			// Variables and nodes are paired by Name alone. A variable renamed elsewhere therefore
			// stops matching its old node and is treated as a new entry.
			Helpers.SyncList(script.Catalog.GetVariables(), Nodes.OfType<VariableNode>(), (v, n) => v.Name == n.Name,
				(variable, i) => nodes.Add(new VariableNode(variable, eventAggregator, dialogService, excelAccessor)),
				(varNode) => nodes.Remove(varNode));
		}
	}
}
