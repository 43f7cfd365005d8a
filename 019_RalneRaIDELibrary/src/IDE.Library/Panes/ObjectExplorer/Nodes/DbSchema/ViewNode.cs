/*
 * Shows a database view in the object explorer. It reuses the shared tabular-node behaviour,
 * supplies a view icon, and finds itself among the catalog's views.
 */
using System.Collections.Generic;
using System.Linq;
using RalneRa.IDE.Library.Resources;
using RalneRa.UI.Panes.ObjectExplorer.Nodes;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Tools.NodeCommands;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
	class ViewNode: TblDbNodeBase
	{
		public ViewNode(InteractiveScript script, ViewInfo view, EventAggregator eventAggregator):base(script, view, eventAggregator){}
        public override object Image => ResourcesHelperIDE.ViewUri;
		protected override CatalogItemBase FindItem(IEnumerable<CatalogItemBase> catalog, string name)
		{
			// SingleOrDefault returns null when no view has this full name, and throws when two
			// views share it.
			var ret = catalog.GetViews().SingleOrDefault(v => v.FullName == name);
			return ret;
		}
	}
}
