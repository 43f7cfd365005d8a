/*
 * Watch window for the debugger. On its first load it gives the tree a new root holding one
 * ValuePlaceholder, which is tied to the Workspace debugger view model.
 */
using System.Windows;
using ICSharpCode.TreeView;
using RalneRa.Debugger;
using RalneRa.Tools;
using RalneRa.UI.Main;

namespace RalneRa.UI.Panes.Watch
{
  /// <summary>
  /// Interaction logic for WatchPane.xaml
  /// </summary>
  public partial class WatchPane
  {
    /// <summary>
    /// Workspace is a dependency property so that it can be set by binding from XAML.
    /// </summary>
    public static readonly DependencyProperty WorkspaceProperty =
        DependencyProperty.Register(nameof(Workspace), typeof(DebuggerVM), typeof(WatchPane));

    public DebuggerVM Workspace
    {
      get => (DebuggerVM) this.GetValue(WorkspaceProperty);
      set => this.SetValue(WorkspaceProperty, value);
    }

    public WatchPane()
    {
      this.InitializeComponent();
      this.Loaded += WatchPane_Loaded;
    }

    /// <summary>
    /// The handler unsubscribes first because Loaded fires again whenever the control is put back
    /// into the visual tree; the tree is built only once, using the Workspace value held at that
    /// moment.
    /// </summary>
    private void WatchPane_Loaded(object sender, RoutedEventArgs e)
    {
      this.Loaded -= WatchPane_Loaded;

      var root = new SharpTreeNode();
      this.tree.Root = root;
      root.Children.Clear();
      root.Children.Add(new ValuePlaceholder(Workspace, root));
    }
  }
}
