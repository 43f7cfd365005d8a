/*
 * Remote calls to run or debug extension and workbook apps arrive here and are turned into
 * ExtensionAppStartRequested or WorkbookAppStartRequested events, raised through the sync runner
 * rather than directly by the caller. Log listeners are passed straight to the relay listener. An
 * exit listener, if one was registered, is notified when the object is disposed. The two EventArgs
 * classes carry what a start needs: the target, whether to attach a debugger, the source location,
 * the debugger channel and whether to use a separate process.
 */
using System;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Runtime.Client
{
    public class ExtAppStartRequest : EventArgs
    {
        /// <summary>
        /// Plain run: no debugger, no source location or channel, and not in a separate process.
        /// </summary>
        public ExtAppStartRequest(string name)
            : this(name, false, null, null, false)
        {
        }

        public ExtAppStartRequest(string name, bool attachDebugger, Rid sourceCodeLocation, string debuggerChannel, bool runInSeparateProcess)
        {
            Name = name;
            AttachDebugger = attachDebugger;
            SourceCodeLocation = sourceCodeLocation;
            DebuggerChannel = debuggerChannel;
            RunInSeparateProcess = runInSeparateProcess;
        }

        public string Name { get; }
        public bool AttachDebugger { get; }
        public Rid SourceCodeLocation { get; }
        public string DebuggerChannel { get; }
        public bool RunInSeparateProcess { get; }
    }

    class RuntimeClientAPI : MBRO, IRuntimeClientAPI
    {
        private readonly ISyncRunner syncRunner;
        private readonly XLL.RelayLogListener relayLogListener;
        /// <summary>
        /// Holds at most one listener; a later RegisterExitListener call replaces the earlier one,
        /// and it stays null if none was ever registered.
        /// </summary>
        private IRuntimeExitListener exitListener;

        public event EventHandler<ExtAppStartRequest> ExtensionAppStartRequested;
        public event EventHandler<WorkbookAppStartRequest> WorkbookAppStartRequested;
        public event EventHandler Disconnected;

        public RuntimeClientAPI(ISyncRunner syncRunner, XLL.RelayLogListener relayLogListener)
        {
            this.syncRunner = syncRunner;
            this.relayLogListener = relayLogListener;
        }

        public void DebugExtensionApp(string name, Rid sourceCodeLocation, string debuggerChannel, bool separateProcess) //rpc
        {
            // The request is built and the event raised inside the delegate handed to syncRunner,
            // so handlers run wherever and whenever that runner executes it; with no subscribers
            // the ?. skips the call.
            syncRunner.Enqueue(() => ExtensionAppStartRequested?.Invoke(this, new ExtAppStartRequest(name, true, sourceCodeLocation, debuggerChannel, separateProcess)), true);
        }

        public void DebugWorkbookApp(Rid location, Rid sourceCodeLocation, string debuggerChannel, bool separateProcess) //rpc
        {
            syncRunner.Enqueue(() => WorkbookAppStartRequested?.Invoke(this, new WorkbookAppStartRequest(location, true, sourceCodeLocation, debuggerChannel, separateProcess)), true);
        }

        public void RunExtensionApp(string name) //rpc
        {
            // Uses the one-argument constructor, so AttachDebugger is false and the debugger
            // fields are null.
            syncRunner.Enqueue(() => ExtensionAppStartRequested?.Invoke(this, new ExtAppStartRequest(name)), true);
        }

        public void RunWorkbookApp(Rid location) //rpc
        {
            syncRunner.Enqueue(() => WorkbookAppStartRequested?.Invoke(this, new WorkbookAppStartRequest(location)), true);
        }

        public void RegisterLogListener(Logging.ILogListener logListener) //rpc
        {
            // Not queued through syncRunner, unlike the start requests; the listener is handed to
            // the relay on the calling thread.
            relayLogListener.RegisterListener(logListener);
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first, then the exit notification; any exception from the
            // listener is discarded so Dispose itself never throws because of it.
            base.Dispose(disposing);
            try
            {
                exitListener?.NotifyRuntimeExited();
            }
            catch
            {
            }
        }

        public void RegisterExitListener(IRuntimeExitListener exitListener)
        {
            this.exitListener = exitListener;
        }
    }

    public class WorkbookAppStartRequest : EventArgs
    {
        /// <summary>
        /// Same defaults as the one-argument ExtAppStartRequest: no debugger and not in a separate
        /// process.
        /// </summary>
        public WorkbookAppStartRequest(Rid location) : this(location, false, null, null, false)
        {
        }

        public WorkbookAppStartRequest(Rid location, bool attachDebugger, Rid sourceCodeLocation, string debuggerChannel, bool separateProcess)
        {
            Location = location;
            AttachDebugger = attachDebugger;
            SourceCodeLocation = sourceCodeLocation;
            DebuggerChannel = debuggerChannel;
            RunInSeparateProcess = separateProcess;
        }

        public Rid Location { get; }
        public bool AttachDebugger { get; }
        public Rid SourceCodeLocation { get; }
        public string DebuggerChannel { get; }
        public bool RunInSeparateProcess { get; }
    }
}
