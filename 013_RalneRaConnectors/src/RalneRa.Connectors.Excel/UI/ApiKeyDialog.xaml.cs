/*
 * Shows the API key prompt window and binds its XAML to the prompt view model passed to the
 * constructor.
 */
using System.Windows;

namespace RalneRa.Connectors.UI
{
    /// <summary>
    /// Interaction logic for ApiKeyDialog.xaml
    /// </summary>
    internal partial class ApiKeyDialog : Window
    {
        public ApiKeyDialog(RalneRa.Apps.Http.XamlApiKeyPrompter.ApiKeyVM apiKeyVM)
        {
            InitializeComponent();
            DataContext = apiKeyVM;
        }
    }
}
