/*
 * Acts as the single root of the table picker, with one checkable child for each table name. Its
 * check state is derived from the children: all checked gives true, none gives false, and a mix
 * gives null. Setting it pushes the value to every child, and each child calls UpdateChecked on
 * this node, so the derived state is announced again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.IDE.Library.Resources;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Dialogs.Connect.Nodes
{
    class ContextNode : NodeVM
    {
        readonly IEnumerable<string> tables;

        public override bool CheckboxEnabled => true;
        public override bool IsThreeState => false;
        public override bool? IsChecked 
        {
            get
            {
                var selectedCount = this.Nodes.OfType<TableNode>().Count(t => t.IsChecked == true);
                // With no children both counts are zero, so this first branch wins and the root
                // reads as checked.
                if (selectedCount == this.Nodes.Count)
                {
                    return true;
                }
                else if (selectedCount == 0)
                {
                    return false;
                }
                else
                {
                    return null;
                }
            }
            set 
            {
                this.Nodes.OfType<TableNode>().ForEach(tn => tn.IsChecked = value);
                OnPropertyChanged(nameof(IsChecked));
            }
        }


        public ContextNode(IEnumerable<string> tables) : base("Tables")
        {
            IsExpanded = true;

            this.tables = tables;
        }

        public override object Image => ResourcesHelperIDE.AddClassFileUri;

        public void UpdateNodes()
        {
            PopulateNodes(this.Nodes);

            this.OnPropertyChanged(nameof(IsChecked));
        }

        protected override void PopulateNodes(System.Collections.ObjectModel.ObservableCollection<NodeVM> nodes)
        {
            // Clearing first makes repeated calls rebuild the children instead of appending
            // duplicates.
            nodes.Clear();
            tables.Select(t => new TableNode(t, this)).ForEach(nodes.Add);
        }

        internal void UpdateChecked()
        {
            OnPropertyChanged(nameof(IsChecked));
        }
    }
}
