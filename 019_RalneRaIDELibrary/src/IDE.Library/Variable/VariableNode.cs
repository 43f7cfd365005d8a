/*
 * A tree node for a workbook name exposed as a variable, with the variable's type shown as a
 * badge. Selecting it activates the sheet and range the name refers to. Rename and delete act on
 * Excel's Names collection through the Excel accessor, then ask through the event aggregator for
 * all scripts to be refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using RalneRa.IDE.Library.Resources;
using RalneRa.UI.Panes.ObjectExplorer.Nodes;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Tools.NodeCommands;
using RalneRa.Apps.Contract;
using Microsoft.Office.Interop.Excel;
using RalneRa.Model;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
    class VariableNode :CatalogNodeBase
    {
        private readonly EventAggregator eventAggregator;
        private readonly IDialogService dialogService;
        private readonly IExcelAccessor excelAccessor;
        public VariableInfo Variable { get; }

		public VariableNode(VariableInfo variable, EventAggregator eventAggregator, IDialogService dialogService, IExcelAccessor excelAccessor):base(variable)
        {
            this.Variable = variable;
            this.eventAggregator = eventAggregator;
			this.dialogService = dialogService;
			this.excelAccessor = excelAccessor;
            ContextCommands.Add(new DeleteCommand(this));
            ContextCommands.Add(new GoToCommand(this));
        }
        public override object Image => ResourcesHelperIDE.VariableIconUri;

        protected override void DoRename(string oldName, string newName)
        {
            // The Excel name itself is renamed, and the broadcast refresh afterwards lets scripts
            // pick up the new name.
            excelAccessor.Run(a => { a.Application.Names.Item(oldName).Name = newName; });
            eventAggregator.Send(Workspace2.RefreshAllScriptsRequested, null);
        }

        public override object Badge => $"({Variable.TypeName})";
        public override string ToolTip => Variable.Description.Coallesce(Variable.Name);

        /// <summary>
        /// The node is selectable only while the workbook still defines a name equal to this node's
        /// name.
        /// </summary>
        public override bool CanSelect() => excelAccessor.Eval(a => a.Names.OfType<Name>().Any(n => n.Name == Name));
        public override bool CanRename() => true;
        public override bool CanDelete() => true;

		public override void Select()
		{
			excelAccessor.Run(a => {
				var name = a.Names.Item(Name);
				(name.RefersToRange.Parent as Worksheet).Activate();
				name.RefersToRange.Activate();
			});
		}

        protected override CatalogItemBase FindItem(IEnumerable<CatalogItemBase> catalog, string name)
        {
            var ret = catalog.GetVariables().SingleOrDefault(v => v.FullName == name);
            return ret;
        }
        public override void Delete()
        {
            // Only a yes answer deletes the name, and the range it refers to is kept. A no changes
            // nothing and sends no refresh.
            if (dialogService.ShowDialogYN("Are you sure you want to delete this name? (This will only delete the name, not the range)", "Confirm delete"))
            {
                excelAccessor.Run(a => { a.Names.Item(Name).Delete(); });
                eventAggregator.Send(Workspace2.RefreshAllScriptsRequested, null);
            }
        }
    }
}
