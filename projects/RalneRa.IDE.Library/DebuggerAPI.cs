using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using RalneRa.UI.Main;

namespace RalneRa.Services
{
    /// <summary>
    /// The IDE's debugger as the runtime reaches it over IPC (ipc://IDEX/IDebuggerAPI): the runtime starts the app in a runner
    /// process, asks the IDE to attach to it, and hears back where the debugger paused.
    /// </summary>
    public class DebuggerAPI : MBRO, IDebuggerAPI
    {
        private readonly DebuggerVM debuggerVM;
        private IDebuggerStateChangeListener listener;

        public DebuggerAPI(DebuggerVM debuggerVM)
        {
            this.debuggerVM = debuggerVM;
            debuggerVM.DebuggerPausedFirstChance += (s, location) => listener?.OnDebugerPaused(location);
        }

        public string Channel => "IDEX";

        public bool RunAppsInSeparateProcess => true;

        public void Attach(int runnerProcessId, Rid sourceLocation) => debuggerVM.Attach(runnerProcessId, sourceLocation).Wait();

        public void Resume() => debuggerVM.Resume();

        public void Detach() => debuggerVM.DetachAsync().Wait();

        public void SetChangeListener(IDebuggerStateChangeListener listener) => this.listener = listener;

        public void RemoveListener(IDebuggerStateChangeListener debuggePausedListener) => listener = null;
    }
}
