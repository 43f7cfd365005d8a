// Stand-in for the Thingie.WPF library (not served here): a plain node grouping other nodes.
namespace Thingie.WPF.Controls.ObjectExplorer
{
    public class GroupNode : NodeVM
    {
        private readonly bool checkboxEnabled;

        public GroupNode(string name, bool checkboxEnabled, bool isExpanded) : base(name)
        {
            this.checkboxEnabled = checkboxEnabled;
            IsExpanded = isExpanded;
        }

        public override bool CheckboxEnabled => checkboxEnabled;
    }
}
