/*
 * Code-behind for the updater dialog. InitAsync must finish before any handler runs, because the
 * handlers cast DataContext to UpdaterVM. It builds and loads the view model, then assigns it and
 * hooks browser navigation. Selecting a version awaits that version's cached release notes and
 * shows them in the embedded browser, while links clicked in that page open outside it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Services;

namespace RalneRa.UI.Dialogs
{
    public partial class UpdaterWindow : Window
    {
        private readonly IDeploymentServiceClient client;
        private readonly IDialogService dialogService;

        public double SplitterWidth
        {
            get { return leftCol.Width.Value; }
            set { leftCol.Width = new GridLength(value); }
        }

        public UpdaterWindow(IDeploymentServiceClient client, IDialogService dialogService)
        {
            InitializeComponent();

            this.client = client;
            this.dialogService = dialogService;
        }

        public async Task InitAsync()
        {
            // Close is passed so the view model can close this window itself.
            var vm = new UpdaterVM(client, dialogService, Close);
            await vm.InitAsync();
            this.DataContext = vm;

            browser.Navigating += Browser_Navigating;
        }

        private void btnStartStop_Click(object sender, RoutedEventArgs e) => ((UpdaterVM)DataContext).StartStop();

        private async void versions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var notes = await ((UpdaterVM)DataContext).SelectedVersion.ReleaseNotes;
            // Empty notes mean the version has no notes URL, so the current page stays.
            if (notes != "")
                browser.NavigateToString(notes);
        }

        private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // do not navigate (if user clicked a hyperlink, navigate to the page via external browser)
            if (e.Uri != null)
            {
                // Navigations without a Uri are let through; any other is cancelled here and
                // handed to the operating system to open.
                e.Cancel = true;
                System.Diagnostics.Process.Start(e.Uri.ToString());
            }
        }
    }
}
