/*
 * Wraps another ISyncRunner and listens for debugger pauses. While a synchronous Eval or Run is
 * waiting on the inner runner, a pause reported by the debugger is logged as a warning and resumed
 * at once, so the waiting thread and the paused one cannot block each other. Setting DebuggerAPI
 * registers this object as the debugger's change listener, and Dispose removes it. Async calls are
 * passed straight through and do not count as waiting.
 */
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using System;
using System.Threading.Tasks;

namespace RalneRa.XLL.ModelBinding
{
    /// <summary>
    /// Woraround for deadlock where the Excel thread is waiting for an operation
    /// on the runtime thread and the runtime thread is waiting for an operation
    /// on the Excel thread.
    /// </summary>
    internal class DebuggerDeadlockPreventSyncRunner : RalneRa.Tools.MBRO, ISyncRunner, IDebuggerStateChangeListener
    {
        readonly ISyncRunner innerSyncRunner;
        readonly IRalneRaLogger logger;
        /// <summary>
        /// True only while a synchronous Eval or Run is inside the inner runner.
        /// </summary>
        bool running;

        IDebuggerAPI debuggerAPI;
        public IDebuggerAPI DebuggerAPI
        {
            // Setting a non-null API subscribes this runner to pause notifications.
            get => debuggerAPI; set
            {
                debuggerAPI = value;
                debuggerAPI?.SetChangeListener(this);
            }
        }

        public DebuggerDeadlockPreventSyncRunner(ISyncRunner innerSyncRunner, Logging.BackgroundLogManager runtimeLogManager)
        {
            this.logger = runtimeLogManager.GetLogger(nameof(DebuggerDeadlockPreventSyncRunner));
            this.innerSyncRunner = innerSyncRunner;
        }

        public void OnDebugerPaused(DebuggerPausedLocation location)
        {
            // Resumes only when an API is attached and a synchronous call is in flight, and any
            // other pause is left to the user.
            if (debuggerAPI != null)
                if (running)
                {
                    // A null location or null members print as <unknown>.
                    logger.Warn($"The debugger has stopped at file '{location?.Path ?? "<unknown>"}' line {location?.Line.ToString() ?? "<unknown>"}, method '{location?.Method ?? "<unknown>"}', but the runtime is waiting for an operation on the debugee to complete. Resuming the debugger to prevent a deadlock!");
                    debuggerAPI.Resume();
                }
        }

        public T Eval<T>(Func<T> func, bool runImmediatelyIfOnMainThread = true)
        {
            // The flag is cleared in finally, so an exception from func does not leave later
            // pauses being resumed automatically.
            running = true;
            try
            {
                return innerSyncRunner.Eval(func, runImmediatelyIfOnMainThread);
            }
            finally
            {
                running = false;
            }
        }

        public Task<T> EvalAsync<T>(Func<T> func, bool runImmediatelyIfOnMainThread = true)
        {
            // The async variants do not touch running, so a pause during them is not resumed.
            return innerSyncRunner.EvalAsync(func, runImmediatelyIfOnMainThread);
        }

        public void Run(Action func, bool runImmediatelyIfOnMainThread = true)
        {
            running = true;
            try
            {
                innerSyncRunner.Run(func, runImmediatelyIfOnMainThread);
            }
            finally
            {
                running = false;
            }
        }

        public Task RunAsync(Action func, bool runImmediatelyIfOnMainThread = true)
        {
            return innerSyncRunner.RunAsync(func, runImmediatelyIfOnMainThread);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                debuggerAPI?.RemoveListener(this);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// With runImmediatelyIfOnMainThread set, the action goes through Run, which marks running,
        /// and otherwise it is handed to the inner queue.
        /// </summary>
        public void Enqueue(Action a, bool runImmediatelyIfOnMainThread)
        {
            if (runImmediatelyIfOnMainThread)
            {
                Run(a);
            }
            else
            {
                innerSyncRunner.Enqueue(a);
            }
        }

        public bool IsOnRunnerThread() => innerSyncRunner.IsOnRunnerThread();
    }
}
