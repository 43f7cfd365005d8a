/*
 * Represents a table imported into an Excel workbook. Its catalog name carries the table's Prefix,
 * while the Excel table is named without it. Rename, select and delete are queued on the Excel
 * accessor as actions that look the table up by its unprefixed name. The node also offers reload,
 * delete and go-to context commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Tools.NodeCommands;
using Thingie.WPF.Controls.ObjectExplorer;
using _Application = Microsoft.Office.Interop.Excel._Application;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
    class TableImportedNode : TableNode
    {
        private readonly InteractiveScript script;
        private readonly EventAggregator eventAggregator;
        private readonly IDialogService dialogService;
        private readonly IExcelAccessor excelAccessor;

        public override string DisplayText => Table.Prefix + Name;
        /// <summary>
        /// Name hides the prefix and DisplayText restores it. With Prefix "P_" and a stored name
        /// "P_Sales", Name is "Sales" and DisplayText is "P_Sales". Assigning "Orders" stores
        /// "P_Orders" and announces the DisplayText change.
        /// </summary>
        public override string Name
        {
            get { return base.Name.Substring(Table.Prefix.Length); }
            set
            {
                base.Name = Table.Prefix + value;
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        public TableImportedInfo Table => Item as TableImportedInfo;

        public TableImportedNode(InteractiveScript script, TableImportedInfo table, EventAggregator eventAggregator, IDialogService dialogService, IExcelAccessor excelAccessor) : base(script, table, eventAggregator)
        {
            this.script = script;
            this.eventAggregator = eventAggregator;
            this.dialogService = dialogService;
            this.excelAccessor = excelAccessor;

            ContextCommands.Add(new ReloadCommand(this.script));
            ContextCommands.Add(new DeleteCommand(this));
            ContextCommands.Add(new GoToCommand(this));
        }

        protected override CatalogNodeBase CreateChildNode(CatalogItemBase child)
        {
            return new ColumnImportedNode(child as ColumnInfo, dialogService, excelAccessor);
        }

        protected override CatalogItemBase FindItem(IEnumerable<CatalogItemBase> catalog, string name)
        {
            // The name compared here is unprefixed, so the prefix is added before matching against
            // catalog names.
            return catalog.GetImportedTables().SingleOrDefault(t => t.Name == Table.Prefix + name);
        }

        public override bool CanRename() => true;

        protected override void DoRename(string oldName, string newName)
        {
            // Both names must carry the prefix; a name shorter than the prefix makes Substring
            // throw.
            var oldNameNoPrefix = oldName.Substring(Table.Prefix.Length);
            var newNameNoPrefix = newName.Substring(Table.Prefix.Length);

            // The new name must start with a character in the A to z range or an underscore, then
            // hold word characters only. Otherwise an ArgumentException is thrown, and nothing is
            // queued or refreshed.
            if (Regex.IsMatch(newNameNoPrefix, @"^[A-z_]\w*$"))
            {
                excelAccessor.Enqueue(a =>
                {
                    var lo = a.GetTable(oldNameNoPrefix);
                    // The table first takes a unique name made from a new GUID in 32-digit hex
                    // form, then takes the requested name.
                    lo.Name = System.Guid.NewGuid().ToString("n");
                    lo.Name = newNameNoPrefix;
                });

                eventAggregator.Send(Workspace2.RefreshAllScriptsRequested);
            }
            else
                throw new System.ArgumentException($"'{newName}' is not a valid table name");
        }

        public override bool CanSelect() => true;

        public override void Select()
        {
            excelAccessor.Enqueue(a =>
            {
                var lo = a.GetTable(Name);
                lo.Sheet().Activate();
                lo.Range.Select();
            });
        }

        public override bool CanDelete() => true;

        public override void Delete()
        {
            // Nothing is queued unless the user answers yes to the confirmation dialog.
            if (dialogService.ShowDialogYN("Are you sure you want to delete this table and its contents?", "Confirm delete"))
            {
                excelAccessor.Enqueue(a =>
                {
                    var lo = a.GetTable(Name);
                    lo.Delete();
                });
            }
        }

        class ReloadCommand : ContextCommand
        {
            private readonly InteractiveScript script;
            public override string Text => "Reload data";
            public override object Image => ResourcesHelperIDE.ReloadUri;

            public ReloadCommand(InteractiveScript script)
            {
                this.script = script;
            }

            public override void Execute(object parameter)
            {
                // The node comes from the command parameter, and the table is reloaded by its
                // unprefixed Name.
                var node = parameter as TableImportedNode;
                script.ReloadTableAsync(node.Name);
            }
        }
    }
}
