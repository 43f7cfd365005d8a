/*
 * Shows a table-valued function as two folders, Inputs holding its parameters and Outputs holding
 * its result columns. Each PopulateNodes call syncs both folders with the function's current
 * lists. A semicolon-joined list of parameter types, fixed at construction, lets FindItem pick the
 * right function among those sharing a full name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
    class FunctionTabularNode : CatalogNodeBase
    {
        private readonly FunctionTabular function;
        readonly string argsStr;

        public override object Image {
			get {
				return ResourcesHelperIDE.FunctionUri;
			}
		}

        public FunctionTabularNode(FunctionTabular function) : base(function)
        {
            this.function = function;
            this.argsStr = FunctionArgsString(function);
        }

		private static string FunctionArgsString(FunctionTabular function)
		{
			return function.Parameters.Select(p => p.Type).Join(";");
        }

		protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
		{
			// The folders are created only on the first pass and get no children of their own. The
			// syncs below fill them and find them by position, so Inputs must stay first and
			// Outputs second.
			if (Nodes.Count() == 0)
			{
				nodes.Add(new FolderNode("Inputs", new NodeVM[] { }) { Order = 1 });
				nodes.Add(new FolderNode("Outputs", new NodeVM[] { }) { Order = 2 });
			}

			var inputNodes = Nodes.ElementAt(0).Nodes;
			// Nodes are matched by name. A new item is inserted at its index with Order set to
			// that index. The last delegate reassigns Order and reports whether it changed.
			function.Parameters.SyncList(inputNodes, (n, p) => n.Name == p.Name, (p, i) => { inputNodes.Insert(i, new ParameterNode((ParameterInfo)p) {  Order = i }); }, n => { inputNodes.Remove(n); }, (i, n) => { var x = n.Order; n.Order = i; return x != i; });

			var outputNodes = Nodes.ElementAt(1).Nodes;
			function.Columns.SyncList(outputNodes, (n, c) => n.Name == c.Name, (c, i) => { outputNodes.Insert(i, new ColumnNode(c) {  Order = i }); }, n => { outputNodes.Remove(n); }, (i, n) => { var x = n.Order; n.Order = i; return x != i; });
		}

		protected override CatalogItemBase FindItem(IEnumerable<CatalogItemBase> catalog, string name)
		{
			var matches = catalog.GetTableValuedFunctions()
									.Where(f => f.FullName == name && FunctionArgsString(f) == argsStr)
									.ToList();

			return matches.SingleOrDefault();
		}
	}
}
