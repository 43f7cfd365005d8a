/*
 * Base node for database tables and views. It adds one context command, which builds a query for
 * the first 100 rows of the item and sends it through the event aggregator as a request to run a
 * duplicate script. Its children are the item's columns, each shown as a ColumnNode.
 */
using System.Collections.Generic;
using RalneRa.IDE.Library.Resources;
using RalneRa.UI.Panes.ObjectExplorer.Nodes;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Model;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
	abstract class TblDbNodeBase:CatalogNodeBase
    {
		private readonly InteractiveScript script;

		private class SelectTopNCommand : ContextCommand
        {
			private readonly InteractiveScript script;
			private readonly EventAggregator eventAggregator;

			public override string Text => "Fetch first 100 rows";

			public override object Image => ResourcesHelperIDE.SqlSelectUri;

            public SelectTopNCommand(InteractiveScript script, EventAggregator eventAggregator)
            {
				this.script = script;
				this.eventAggregator = eventAggregator;
			}
            public override void Execute(object parameter)
			{
				// The clicked node arrives as the parameter. Its item's qualified name is escaped
				// with the script's identifier service, and the script then builds the top-N text
				// with a limit of 100.
				var code = script.TopNRowsCommand(((parameter as TblDbNodeBase).Item as DbTabularObjectInfoBase).GetEscapedQualifiedName(script.IdentifierService), 100);

				eventAggregator.Send(Workspace2.RunAsDuplicateScriptRequested, code);
			}
        }

		public TblDbNodeBase(InteractiveScript script, DbTabularObjectInfoBase obj, EventAggregator eventAggregator) :base(obj) 
		{
			this.ContextCommands.Add(new SelectTopNCommand(script, eventAggregator));
			this.script = script;
		}

        protected override IEnumerable<CatalogItemBase> GetChildObjects(CatalogItemBase item)
        {
			// The cast expects every item reaching here to be a tabular object.
			return (item as DbTabularObjectInfoBase).Columns;
        }

        protected override CatalogNodeBase CreateChildNode(CatalogItemBase child)
        {
			return new ColumnNode(child as ColumnInfo);
        }
    }
}
