// Stand-in for the Thingie.WPF library (not served here): code-behind of the object-explorer tree.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Thingie.WPF.Controls.ObjectExplorer
{
    public partial class ObjectExplorerUC : UserControl
    {
        public ObjectExplorerUC()
        {
            InitializeComponent();
        }

        private void filterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var segments = filterBox.Text.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var node in (tree.ItemsSource as IEnumerable<NodeVM>) ?? Enumerable.Empty<NodeVM>())
                node.ApplyFilter(segments, new List<string>());
        }

        private void edit_KeyDown(object sender, KeyEventArgs e)
        {
            var edit = (TextBox)sender;
            if (e.Key == Key.Enter)
                ((NodeVM)edit.DataContext).Rename(edit.Text);
            if (e.Key == Key.Enter || e.Key == Key.Escape)
                ((NodeVM)edit.DataContext).IsInEditMode = false;
        }

        private void edit_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            ((NodeVM)((TextBox)sender).DataContext).IsInEditMode = false;
        }

        private void tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (tree.SelectedItem is NodeVM node && node.CanActivate())
                node.Activate();
        }
    }
}
