using System;
using System.Runtime.Remoting;
using RalneRa.Apps.Contract;
using RalneRa.Logging;
using RalneRa.Tools;

namespace RalneRa.Runtime.Client
{
    /// <summary>
    /// The IDE's side of the runtime's RuntimeClientAPI, which the runtime in the Excel process with the given id publishes
    /// at ipc://Runtime{pid}/IRuntimeClientAPI. Listeners are handed over as remoting relays; a failed call raises Disconnected.
    /// </summary>
    public class RuntimeClientAPIWrapper : IRuntimeClientAPI
    {
        private readonly IRuntimeClientAPI runtime;

        public RuntimeClientAPIWrapper(int excelProcessId)
        {
            runtime = (IRuntimeClientAPI)Activator.GetObject(typeof(IRuntimeClientAPI), $"ipc://{RuntimeLibraryConstants.GetRuntimeClientChannel(excelProcessId)}/IRuntimeClientAPI");
        }

        public event EventHandler Disconnected;

        public void RegisterLogListener(ILogListener logListener) => Call(() => runtime.RegisterLogListener(logListener == null ? null : new LogListenerRelay(logListener)));

        public void RegisterExitListener(IRuntimeExitListener exitListener) => Call(() => runtime.RegisterExitListener(exitListener == null ? null : new ExitListenerRelay(exitListener)));

        public void DebugWorkbookApp(Rid location, Rid sourceCodeLocation, string debuggerChannel, bool separateProcess) => Call(() => runtime.DebugWorkbookApp(location, sourceCodeLocation, debuggerChannel, separateProcess));

        public void RunWorkbookApp(Rid location) => Call(() => runtime.RunWorkbookApp(location));

        public void DebugExtensionApp(string name, Rid sourceCodeLocation, string debuggerChannel, bool separateProcess) => Call(() => runtime.DebugExtensionApp(name, sourceCodeLocation, debuggerChannel, separateProcess));

        public void RunExtensionApp(string name) => Call(() => runtime.RunExtensionApp(name));

        private void Call(Action call)
        {
            try
            {
                call();
            }
            catch (RemotingException)
            {
                Disconnected?.Invoke(this, EventArgs.Empty);
                throw;
            }
        }

        private class LogListenerRelay(ILogListener listener) : MBRO, ILogListener
        {
            public void AddEntry(LogItem item) => listener.AddEntry(item);
        }

        private class ExitListenerRelay(IRuntimeExitListener listener) : MBRO, IRuntimeExitListener
        {
            public void NotifyRuntimeExited() => listener.NotifyRuntimeExited();
        }
    }
}
