// Stand-in for ICSharpCode.TreeView (not served here): code-behind of the tree; shows Root (or only its children when
// ShowRoot is false).
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ICSharpCode.TreeView
{
    public partial class SharpTreeView
    {
        public static readonly DependencyProperty RootProperty = DependencyProperty.Register(nameof(Root), typeof(SharpTreeNode), typeof(SharpTreeView),
            new PropertyMetadata(null, (d, e) => ((SharpTreeView)d).ShowNodes()));

        public static readonly DependencyProperty ShowRootProperty = DependencyProperty.Register(nameof(ShowRoot), typeof(bool), typeof(SharpTreeView),
            new PropertyMetadata(true, (d, e) => ((SharpTreeView)d).ShowNodes()));

        public SharpTreeView()
        {
            InitializeComponent();
        }

        public SharpTreeNode Root
        {
            get => (SharpTreeNode)GetValue(RootProperty);
            set => SetValue(RootProperty, value);
        }

        public bool ShowRoot
        {
            get => (bool)GetValue(ShowRootProperty);
            set => SetValue(ShowRootProperty, value);
        }

        private void ShowNodes() => ItemsSource = Root == null ? null : ShowRoot ? new[] { Root } : (IEnumerable)Root.Children;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (SelectedItem is SharpTreeNode node && !node.IsEditing)
            {
                var nodes = new[] { node };
                if (e.Key == Key.F2 && node.IsEditable)
                {
                    node.IsEditing = true;
                    e.Handled = true;
                }
                else if (e.Key == Key.Delete && node.CanDelete(nodes))
                {
                    node.Delete(nodes);
                    e.Handled = true;
                }
            }
            if (!e.Handled)
                base.OnKeyDown(e);
        }

        private void editor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextBox)sender;
            if (editor.IsVisible && editor.DataContext is SharpTreeNode node)
            {
                editor.Text = node.LoadEditText();
                editor.Focus();
                editor.SelectAll();
            }
        }

        private void editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                EndEdit((TextBox)sender, e.Key == Key.Return);
                e.Handled = true;
            }
        }

        private void editor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => EndEdit((TextBox)sender, true);

        private static void EndEdit(TextBox editor, bool commit)
        {
            if (editor.DataContext is SharpTreeNode node && node.IsEditing)
            {
                node.IsEditing = false;
                if (commit)
                    node.SaveEditText(editor.Text);
            }
        }
    }
}
