/*
 * Re-raises the inner button's click as EditClicked, passing on the original sender and routed
 * event arguments so a parent control can react to the edit request.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalneRa.UI.Dialogs.Connect
{
    /// <summary>
    /// Interaction logic for ConnectionStringUC.xaml
    /// </summary>
    public partial class ConnectionStringUC : UserControl
    {
        public event EventHandler EditClicked;

        public ConnectionStringUC()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            EditClicked?.Invoke(sender, e);
        }
    }
}
