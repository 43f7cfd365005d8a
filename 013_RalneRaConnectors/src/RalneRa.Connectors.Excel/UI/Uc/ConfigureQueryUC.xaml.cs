using System.Windows.Controls;
namespace RalneRa.Connectors.UI
{
    /// <summary>
    /// Interaction logic for ConfigureQueryUC.xaml
    /// </summary>
    public partial class ConfigureQueryUC : UserControl
    {
        public ConfigureQueryUC()
        {
            InitializeComponent();
        }
    }
}
