using System.Windows.Controls;

namespace RalneRa.UI.Panes.CodeExplorer
{
	/// <summary>
	/// Interaction logic for CodeExplorerView.xaml
	/// </summary>
	public partial class CodeExplorerView : UserControl
	{
		public CodeExplorerView()
		{
			InitializeComponent();
		}

	}
}
