/*
 * Code-behind for the pull-table window; the caller assigns its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Jot.Configuration.Attributes;

namespace RalneRa.Connectors.UI
{
    /// <summary>
    /// Interaction logic for PullTableDialog.xaml
    /// </summary>
    public partial class PullTableDialog : Window
    {
        public PullTableDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marked Trackable so that a Jot tracker can save and restore the left column width; get
        /// and set go directly to the grid column.
        /// </summary>
        [Trackable]
        public GridLength LeftColWidth
        {
            get { return leftGridCol.Width; }
            set { leftGridCol.Width = value; }
        }
    }
}
