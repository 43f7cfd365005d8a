/*
 * Shows the activation window for an ActivationVM, which is also its DataContext, so the XAML
 * bindings and commands go through that view model. Construction makes the window owned by the
 * host process's main window. Ctrl+Shift+Enter serializes the licensing context, product id,
 * requested feature flags and typed key to JSON on the clipboard. The link buttons pass the view
 * model's URLs to Process.Start. The network settings button only opens the proxy flyout.
 */
using Torbenex;
using Torbenex.Client.ContextLoading;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Clipboard = System.Windows.Clipboard;
using UserControl = System.Windows.Controls.UserControl;

namespace RalneRa.Licensing
{
    public partial class ActivationUI : Window
    {
        readonly ActivationVM vm;
        public ActivationUI(ActivationVM vm)
        {
            InitializeComponent();
            // Ownership is set through the native handle because the host main window is found by
            // process, not passed in as a WPF Window.
            new System.Windows.Interop.WindowInteropHelper(this).Owner = Process.GetCurrentProcess().MainWindowHandle;
            DataContext = vm;
            PreviewKeyDown += ActivationUI_KeyDown;
            this.vm = vm;
        }

        /// <summary>
        /// The title bar has no default drag behaviour, so dragging is started by hand from its
        /// mouse-down handler.
        /// </summary>
        private void Title_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ActivationUI_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return counts only while either Shift key and either Ctrl key are held, checked live
            // through Keyboard.IsKeyDown.
            if (e.Key == Key.Return && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                // The context is loaded fresh on each key press, so the username and hardware id
                // reflect the current machine state.
                var context = new LicenceContextLoader().GetContext();
                var text = JsonConvert.SerializeObject(new
                {
                    Product = QSLicenser.RalneRaProductId,
                    context.Username,
                    Hwid = context.Hwid,
                    RequestedFeature = vm.RequestedFeature.ToBitFlags(),
                    AKey = vm.ActivationKey
                });
                Clipboard.SetText(text);
                // The key press is marked handled, so a default button bound to Return does not
                // also fire.
                e.Handled = true;
                MessageBox.Show("Licensing data copied to clipboard.");
            }
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://torbenex.com/Identity/Account/Manage/ChangePassword");
        }
        private void GetTrialKey_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(vm.GetTrialLink);
        }

        private void GetCommunityKey_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(vm.GetCommunityLink);
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(vm.BuyLink);
        }

        private void networkSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            flyout.IsOpen = true;
        }
    }
}
