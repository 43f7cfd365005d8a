/*
 * Code-behind of the object explorer view; it only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer
{
  /// <summary>
  /// Interaction logic for ObjectExplorer.xaml
  /// </summary>
  public partial class ObjectExplorerView : UserControl
  {
    public ObjectExplorerView()
    {
      InitializeComponent();
    }
  }
}
