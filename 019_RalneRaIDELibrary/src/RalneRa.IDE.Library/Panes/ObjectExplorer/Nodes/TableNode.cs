/*
 * Shows a catalog table with its row count as a badge and finds its catalog entry by full name.
 * TableImportedNode builds on it.
 */
using System.Linq;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
    class TableNode : TblDbNodeBase
    {
        private readonly TableInfo table;

        public TableNode(InteractiveScript script, TableInfo table, Tools.EventAggregator eventAggregator) : base(script, table, eventAggregator)
        {
            this.table = table;
        }

        public override object Image
        {
            get {
				return ResourcesHelperIDE.TableIconUri;
			}
        }

		public override object Badge
        {
            get
            {
                // A null RowCount means no badge; a count of 42 shows as "[42]".
                return table.RowCount != null ? $"[{table.RowCount}]" : null;
            }
        }

        protected override CatalogItemBase FindItem(System.Collections.Generic.IEnumerable<CatalogItemBase> catalog, string name)
        {
            // SingleOrDefault gives null when no table matches and throws if several share the
            // full name.
            return catalog.GetTables().SingleOrDefault(t => t.FullName == name);
        }
    }
}
