/*
 * Ribbon command that starts the stand-alone IDE executable next to this assembly and shows it
 * through a .NET Remoting IPC proxy. The process handle and proxy are kept between runs, so a new
 * process is started only when none has been started yet or the last one has exited. Otherwise the
 * existing proxy is reused and only asked to show the window.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands.MiscCommands
{
    class UndockUICommand : RalneRaCommand
    {
        private Process p;
        private IIDEAPI api;
        public override System.Uri ImageUri => ResourcesHelperIDE.RibbonWindowModeUndockUri;
        public override Bitmap Icon => Icons.Ribbon_WindowModeUndock_16;
        public override string Text => "Launch IDE App";
        public override string ScreenTip => "Launch the IDE application";
        public override string SuperTip => "Launches the RalneRa IDE as a separate application that attaches to Excel.";

        /// <summary>
        /// Always enabled; whether to start or reuse a process is decided on execution.
        /// </summary>
        public override bool CanExecute() { return true; }

        public UndockUICommand(IDialogService dialogService)
           : base(dialogService)
        {
        }

        protected override Task DoExecuteAsync()
        {
            if (p == null || p.HasExited)
            {
                // Named auto-reset event "IDEX"; the wait below gives up after 10000 ms (10 s) and
                // its result is not checked, so execution continues either way.
                var waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, "IDEX");
                // CodeBase is a file URI, so it is turned into a local path to find this
                // assembly's folder.
                var path = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
                // The suffix follows this process's bitness, e.g. inside 64-bit Excel it starts
                // "RalneRa.IDE64.exe".
                p = Process.Start(Path.Combine(Path.GetDirectoryName(path), $"RalneRa.IDE{(Environment.Is64BitProcess ? "64" : "32")}.exe"));
                waitHandle.WaitOne(10000);

                // Activator.GetObject builds a proxy for the "IDEX" IPC channel without contacting
                // the server; the first real call is api.Show below.
                api = (IIDEAPI)Activator.GetObject(typeof(IIDEAPI), "ipc://IDEX/IIDEAPI");
            }

            // Called on every execution, whether the process is new or already running.
            api.Show();

            return Task.CompletedTask;
        }
    }
}
