using System;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows;
using RalneRa.IDE.Library;
using RalneRa.Model;
using RalneRa.Runtime.Client;
using RalneRa.Services;
using RalneRa.Tools;
using RalneRa.UI.Undocked;
using Unity;

namespace RalneRa
{
    /// <summary>
    /// The IDE process: builds the container, shows the main window over the workspace, publishes IIDEAPI and the debugger
    /// API on the IPC channel "IDEX" and signals the "IDEX" event for whoever started it (026's "Launch IDE App").
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnMainWindowClose };
            var container = Bootstrapper.InitContainer();
            var window = new WPFRoot(container.Resolve<Workspace2>());
            app.MainWindow = window;
            RemotingServices.Marshal(new IDEAPI(window), "IIDEAPI");
            RemotingServices.Marshal((DebuggerAPI)container.Resolve<IDebuggerAPI>(), "IDebuggerAPI");
            window.Show();
            container.Resolve<TQShortcutService>().Start();
            using (var started = new EventWaitHandle(false, EventResetMode.AutoReset, "IDEX"))
            {
                started.Set();
                app.Run(window);
            }
            // settings without an event that persists them (the shortcuts' keys) are kept on leaving
            container.Resolve<Jot.Tracker>().PersistAll();
        }

        private class IDEAPI(Window window) : MBRO, IIDEAPI
        {
            public void Show() => window.Dispatcher.Invoke(() =>
            {
                window.Show();
                window.Activate();
            });
        }
    }
}
