/*
 * Loads the table names visible to a script's data context into a single root node and shows them
 * as Nodes, then converts between a TablesFilter and the dialog's state. That state is either live
 * mode or the checked state of each table node. Loading starts in the constructor and finishes
 * later. SetFilter and GetFilter use rootNode outside live mode, and rootNode is set only once
 * loading completes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RalneRa.Data;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Dialogs.Connect.Nodes;
using System.Linq;
using Thingie.WPF;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Dialogs.Connect
{
    public class CustomEditorSelectTablesVM : ChangeNotifierBase
    {
        static readonly NLog.ILogger logger = NLog.LogManager.GetLogger("CustomEditorSelectTablesVM");
        readonly InteractiveScript script;

        public CustomEditorSelectTablesVM(InteractiveScript script)
        {
            this.script = script;

            Init();
        }

        /// <summary>
        /// The constructor cannot await this. Any exception is caught and logged, so Nodes then
        /// stays null.
        /// </summary>
        private async void Init()
        {
            try
            {
                AsyncHelper.CaptureContext();

                var ctx = await script.GetVisibleDataContextAsync();

                var tableNames = ctx.Tables.Select(t => t.Name);

                this._nodes = new[] { this.rootNode = new ContextNode(tableNames) };
                this.OnPropertyChanged("Nodes");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to list the tables of the data context");
            }
        }

        bool liveMode;
        public bool LiveMode { get => liveMode; set { liveMode = value; this.OnPropertyChanged(); } }

        ContextNode rootNode;
        IEnumerable<NodeVM> _nodes;
        public IEnumerable<NodeVM> Nodes => _nodes;

        public void SetFilter(TablesFilter filter)
        {
            // This compares references, so only the AllowAll instance itself turns on live mode.
            if ((object)filter == (object)TablesFilter.AllowAll)
            {
                // This writes the field, not LiveMode, so no property change is raised. The same
                // holds for the else branch.
                liveMode = true;
            }
            else
            {
                this.liveMode = false;

                this.rootNode.Nodes.ForEach(n =>
                {
                    n.IsChecked = filter.IsIncluded(n.Name);
                });
            }
        }

        public TablesFilter GetFilter()
        {
            if (liveMode)
            {
                return TablesFilter.AllowAll;
            }
            else
            {
                // A node counts only when IsChecked is exactly true. For example, checked tables A
                // and C give a filter built from "A, C".
                return new TablesFilter(rootNode.Nodes.Where(n => n.IsChecked == true).Select(n => n.Name).ToArray().Join(", "));
            }
        }
    }
}
