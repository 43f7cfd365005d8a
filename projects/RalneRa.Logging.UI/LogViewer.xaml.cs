using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalneRa.Logging.UI
{
    public partial class LogViewer : UserControl
    {
        public event EventHandler<LogEventEventArgs> LogItemDoubleClick;

        public LogViewer()
        {
            InitializeComponent();
        }

        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListViewItem)sender).DataContext is LogItem item)
                LogItemDoubleClick?.Invoke(this, new LogEventEventArgs(item));
        }
    }
}
