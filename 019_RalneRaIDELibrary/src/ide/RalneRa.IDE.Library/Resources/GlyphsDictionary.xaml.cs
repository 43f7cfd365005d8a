using System.Windows;
using System.Windows.Controls;

namespace RalneRa.IDE.Library.Resources
{
	/// <summary>
	/// Interaction logic for GlyphsDictionary.xaml
	/// </summary>
	partial class GlyphsDictionary : ResourceDictionary
	{
		public GlyphsDictionary()
		{
			this.InitializeComponent();
		}
	}
}
