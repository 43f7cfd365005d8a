/*
 * Main IDE window, with a Workspace2 as its DataContext so its XAML bindings reach the workspace's
 * documents and commands. It saves the query pane layout when closed, passes ResetLayout requests
 * on to that pane, and lets the top-most toggle keep the window above others.
 */
using RalneRa.Model;
using System;
using System.Windows;

namespace RalneRa.UI.Undocked
{
    /// <summary>
    /// Interaction logic for WPFRoot.xaml
    /// </summary>
    public partial class WPFRoot : Window
    {

        public void ResetLayout()
        {
            queryPaneUC.ResetLayout();
        }

        public WPFRoot(Workspace2 workspace)
        {
            InitializeComponent();
            DataContext = workspace;
            
            Closed += WPFRoot_Closed;
        }

        private void WPFRoot_Closed(object sender, EventArgs e)
        {
            queryPaneUC.SaveLayout();
        }

        void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            Topmost = btnTopMost.IsChecked;
        }
    }
}
