/*
 * Owns the add-in's windows: a single log viewer created on first use and reused, plus modal
 * package-manager and configuration dialogs built fresh each time. Window placement is saved
 * through Jot, keyed by window name and monitor layout.
 */
using Jot;
using RalneRa.Common.UI;
using RalneRa.Licensing;
using RalneRa.Logging.UI;
using RalneRa.NuGet;
using RalneRa.Nuget.UI;
using RalneRa.Tools;
using RalneRa.XLL.Configuration;
using RalneRa.XLL.UI;
using RalneRa.XLL.UI.Dialogs;
using System;
using System.Linq;
using System.Windows;

namespace RalneRa.XLL.Services
{
    internal class WindowService : IDisposable
    {
        private readonly DialogService dialogService;

        private Lazy<RuntimeLogViewer> logViewerInstance;

        public WindowService(LogViewerVM logViewerVM, Tracker jotTracker, DialogService dialogService) 
        {
            this.dialogService = dialogService;

            // The id combines the window name with a hash of all screens joined by ";". For
            // example, a window called Log gets separate saved bounds on a laptop screen and on a
            // docked two-monitor setup. Bounds are saved and tracking stops when the window
            // closes.
            jotTracker
                .Configure<Window>()
                .Id(w => string.Format("{0} ({1})", w.Name, RalneRa.Tools.Extensions.Join(System.Windows.Forms.Screen.AllScreens.Select(x => x.ToString()), ";").GetHashCode()))
                .Properties(w => new { w.Top, w.Width, w.Height, w.Left, w.WindowState })
                .PersistOn("Closing")
                .StopTrackingOn("Closing");

            logViewerInstance = new Lazy<RuntimeLogViewer>(() =>
            {
                var dialog = new RuntimeLogViewer(logViewerVM);
                dialog.ShowInTaskbar = true;
                jotTracker.Track(dialog);

                // Closing is cancelled and the window hidden, so the lazy instance survives and
                // ShowLog can reopen it; this also keeps HideLog's Close from destroying it.
                dialog.Closing += (s, e) =>   // Hide when closed
                {
                    dialog.Hide();
                    LogVisible = false;
                    e.Cancel = true;
                };

                return dialog;
            });
        }

        bool logVisible;
        public bool LogVisible
        {
            get => logVisible;
            private set
            {
                // Raises LogVisibleChanged only on a real change, so repeated ShowLog calls notify
                // once.
                if (value == logVisible) return;
                logVisible = value;
                LogVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public event EventHandler LogVisibleChanged;

        public void ShowLog()
        {
            dialogService.ShowWindow(logViewerInstance.Value);
            LogVisible = true;
        }

        public void HideLog()
        {
            logViewerInstance.Value.Close();
        }

        public void ShowPackageManager(PackageHandler packageHandler, IPackageContainer moduleRegistry)
        {
            var packageWindow = new PackagesDialog(packageHandler, moduleRegistry, dialogService, PackagesDialogMode.Extensions);
            dialogService.ShowWindowDialog(packageWindow);
        }

        public void ShowConfigDialog(IConfigsSource configsSource)
        {
            var configDialog = new ConfigDialog(configsSource);
            dialogService.ShowWindowDialog(configDialog);
        }

        public void Dispose()
        {
            // Checking IsValueCreated keeps Dispose from creating a viewer just to close it.
            if (logViewerInstance.IsValueCreated) logViewerInstance.Value.Close();
        }
    }

}
