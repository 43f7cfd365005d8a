/*
 * Entry point of the runner process: args[0] names a remoting channel and an existing wait handle,
 * args[1] is the parent process id. It publishes a ProcessProxy over remoting as "IProcessProxy",
 * signals the wait handle, then runs a WPF dispatcher loop. The loop ends when the proxy raises
 * Unloaded or the parent process exits.
 */
using System;
using System.Runtime.Remoting;
using RalneRa.Tools;
using RalneRa.Tools.Sync;
using RalneRa.Runtime.Library;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.Runtime.AppRunner;

class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var app = new System.Windows.Application();
        var handleName = args[0];
        var parentProcess = System.Diagnostics.Process.GetProcessById(int.Parse(args[1]));

        RemotingUtils.RegisterChannel(handleName);

        var dispatcher = app.Dispatcher;
        var proxy = new ProcessProxy(new DispatcherSyncRunner(null, dispatcher));
        proxy.Unloaded += (s, e) => app.Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        RemotingServices.Marshal(proxy, "IProcessProxy");

        // Signalled only after Marshal, so the proxy is already published when a waiter wakes.
        System.Threading.EventWaitHandle.OpenExisting(handleName).Set();

        StartMonitoringForParentShutdown(parentProcess, app);

        var win = new System.Windows.Window();
        app.MainWindow = win;
        app.Run();
    }

    /// <summary>
    /// Polls HasExited every 10 ms, then calls Shutdown on the application's dispatcher.
    /// </summary>
    private static async void StartMonitoringForParentShutdown(System.Diagnostics.Process parentProcess, System.Windows.Application application)
    {
        while (!parentProcess.HasExited)
        {
            await System.Threading.Tasks.Task.Delay(10);
        }
        application.Dispatcher.Invoke(application.Shutdown);
    }
}
