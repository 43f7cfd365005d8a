/*
 * Checkable tree node for one table that carries its query. The badge shows the query's string
 * form in brackets, and SearchName joins the name and the badge so a search matches either one.
 */
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.Connectors.UI
{
    internal class TableSelectionNodeVM : NodeVM
    {
        private readonly object img;
        public override object Badge => $"[{Query}]";

        public override bool CheckboxEnabled => true;

        public override object Image => img;

        public override string SearchName => $"{Name} {Badge}";

        public IQuery Query { get; }


        public TableSelectionNodeVM(string name, IQuery query, object img) : base(name)
        {
            IsChecked = false;
            Query = query;
            this.img = img;
        }
    }
}
