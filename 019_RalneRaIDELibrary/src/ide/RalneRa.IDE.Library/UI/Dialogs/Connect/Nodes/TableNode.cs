/*
 * Represents one table in the picker; every change to its check state notifies the owning root
 * node so the root's derived three-state value refreshes.
 */
using RalneRa.IDE.Library.Resources;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Dialogs.Connect.Nodes
{
    class TableNode : NodeVM
    {
        private readonly ContextNode contextNode;

        public override bool CheckboxEnabled => true;
        public override bool IsThreeState => false;
        public override bool? IsChecked 
        { 
            get => base.IsChecked;
            set
            {
                base.IsChecked = value;

                contextNode.UpdateChecked();
            }
        }

        public TableNode(string tableName, ContextNode node) : base(tableName)
        {
            contextNode = node;
            // contextNode has to be assigned before this line, because the setter calls into it.
            IsChecked = false;
        }

        public override object Image => ResourcesHelperIDE.TableIconUri;
    }
}
