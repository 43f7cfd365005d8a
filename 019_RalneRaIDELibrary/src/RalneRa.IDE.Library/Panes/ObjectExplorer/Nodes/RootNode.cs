/*
 * Builds the top node of an object explorer tree for one interactive script, showing its
 * connection name and logo and laying out the script's catalog as child folders. The node follows
 * the script's property changes. When Catalog becomes non-null, it builds all children the first
 * time; on later changes it updates the workbook nodes in place and rebuilds the database folders.
 * A State change re-raises DisplayText. A context command asks the script to refresh its context
 * asynchronously.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using System.Linq;
using System;
using RalneRa.IDE.Library.Resources;
using RalneRa.Apps.Contract;
using System.Drawing;
using RalneRa.Services;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
	class RootNode : NodeVM
	{
		readonly IDialogService dialogService;
		readonly IExcelAccessor excelAccessor;
		readonly EventAggregator eventAggregator;
		readonly InteractiveScript script;

		public override object Image
		{
			get
			{
				return script.GetLogoUri();
			}
		}

		public override bool IsExpanded
		{
			get { return base.IsExpanded; }
			set
			{
				base.IsExpanded = value;
				// Raised so bound views read Image again whenever the node expands or collapses.
				OnPropertyChanged("Image");
			}
		}

		public override string DisplayText => script.ConnectionName;

		public RootNode(EventAggregator eventAggregator, InteractiveScript script, IDialogService dialogService, IExcelAccessor excelAccessor)
			: base(script.ConnectionName)
		{
			this.dialogService = dialogService;
			this.excelAccessor = excelAccessor;
			this.eventAggregator = eventAggregator;
			this.script = script;
			this.script.PropertyChanged += Script_PropertyChanged;
			this.ContextCommands.Add(new ReloadCommand(script));
			IsExpanded = true;
		}

		private void Script_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(script.Catalog))
			{
				if (script.Catalog != null)
				{
					// The first catalog builds every child. Later catalogs keep the existing
					// workbook nodes and push the new catalog to each IUpdateableNode beneath
					// them.
					if (Nodes.Count == 0)
					{
						PopulateNodes(Nodes);
					}
					else
					{
						Nodes.Where((n) => n is WorkbookTablesNode || n is WorkbookVariablesNode).ForEach((node) =>
						{
							node.Visit((n) =>
							{
								if (n is IUpdateableNode nodeVM)
								{
									nodeVM.Update(script.Catalog);
								}
							});
						});
						// ToList takes a snapshot first, because removing from the
						// ObservableCollection while enumerating it would throw.
						Nodes.Where((n) => !(n is WorkbookTablesNode || n is WorkbookVariablesNode)).ToList().ForEach((n) => Nodes.Remove(n));
						// Database folders come back with Orders 3 to 7, after the kept workbook
						// nodes at 1 and 2.
						PopulateDatabaseNodes(Nodes);
					}
				}
			}
            else if (e.PropertyName == nameof(script.State))
            {
				OnPropertyChanged(nameof(DisplayText));                
			}
		}

		protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
		{
			// With no catalog yet, the node gets no children; the Catalog change handler fills
			// them in later.
			if (script.Catalog != null)
			{
				nodes.Add(new WorkbookTablesNode(script, eventAggregator, dialogService, excelAccessor) { IsExpanded = true, Order = 1 });
				nodes.Add(new WorkbookVariablesNode(script, eventAggregator, dialogService, excelAccessor) { Order = 2 });
				PopulateDatabaseNodes(nodes);
			}
		}

		private void PopulateDatabaseNodes(ObservableCollection<NodeVM> nodes)
		{
			nodes.Add(new FolderNode("Tables", script.Catalog.GetTables().Select(t => new TableNode(script, t, eventAggregator))) { Order = 3});
			nodes.Add(new FolderNode("Views", script.Catalog.GetViews().Select(v => new ViewNode(script, v, eventAggregator))) { Order = 4 });
			nodes.Add(new FolderNode("Scalar functions", Categorize(script.Catalog.GetScalarFunctions(), f => new FunctionNode(f))) { Order = 5 });
			nodes.Add(new FolderNode("Tabular functions", Categorize(script.Catalog.GetTableValuedFunctions(), f => new FunctionTabularNode(f))) { Order = 6 });
			nodes.Add(new FolderNode("Stored procedures", script.Catalog.GetStoredProcedures().Select(sp => new StoredProcedureNode(sp))) { Order = 7 });
		}

		private List<NodeVM> Categorize<T>(IEnumerable<T> objects, Func<T, NodeVM> nodeCreatorFunc) where T : DbObjectInfo
		{
			// Null and empty categories count as the same value. If all objects share one
			// category, or none has one, the list stays flat. Example: categories "a", "a" and
			// null give two distinct values, so the result is folder "a" holding two nodes, plus
			// the uncategorized node at the top level.
			if (objects.Select(n => n.Category ?? "").Distinct().Count() == 1)
				return objects.Select((o) => nodeCreatorFunc(o)).ToList();

			return
				objects
				.Where(o => !string.IsNullOrEmpty(o.Category)).GroupBy(o => o.Category).Select(g => new FolderNode(g.Key, g.Select(o => nodeCreatorFunc(o)))).OfType<NodeVM>()
				.Union(objects.Where(o => string.IsNullOrEmpty(o.Category)).Select(o => nodeCreatorFunc(o))).ToList();
		}

		class ReloadCommand : ContextCommand
		{
			private readonly InteractiveScript script;
			public override string Text => "Refresh schema";
			public override object Image => ResourcesHelperIDE.ReloadUri;

			public ReloadCommand(InteractiveScript script)
			{
				this.script = script;
			}

			public override void Execute(object parameter)
			{
				// The refresh is started without awaiting it, so Execute returns at once.
				script.RefreshContextAsync();
			}
		}
	}
}
