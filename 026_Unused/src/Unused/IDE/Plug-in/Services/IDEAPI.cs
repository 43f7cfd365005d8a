/*
 * Bridges the IDE channel to the debugger view model for a runner process. Attach resolves a fresh
 * DebuggerVM from the Unity container, subscribes to its first-chance pause event and blocks until
 * attaching completes. Pauses are forwarded to the single registered listener, if any. Detach
 * unsubscribes and drops the view model, so Resume is meant to be called only between Attach and
 * Detach.
 */
using System;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Client;
using RalneRa.ProjectSystem.Visitors;
using RalneRa.Tools;
using RalneRa.UI.Main;
using Unity;

namespace RalneRa.Services
{
    public sealed class IDEAPI : MBRO, IDebuggerAPI, IDisposable
    {
        private readonly IUnityContainer container;
        private DebuggerVM debuggerVM;
        private IDebuggerStateChangeListener listener;

        public IDEAPI(IUnityContainer container)
        {
            this.container = container;
        }

        public string Channel => "IDE";

        public void Attach(int runnerProcessId, Rid sourceLocation)
        {
            logger.Trace($"Attaching to process {runnerProcessId}, source location {sourceLocation}");

            try
            {
                // Each Attach resolves a new view model, replacing any previous reference without
                // detaching it.
                debuggerVM = container.Resolve<DebuggerVM>();

                debuggerVM.DebuggerPausedFirstChance += DebuggerVM_Paused;
                // Blocks on the attach task; any failure, including a faulted task, lands in the
                // catch and is only logged, so callers never see an exception.
                debuggerVM.Attach(runnerProcessId, sourceLocation).Wait();
                logger.Trace("Debugger attached succesfully");
            }
            catch(Exception x)
            {
                logger.Error(x, "Failed to attach debugger");
            }
        }

        private void DebuggerVM_Paused(object sender, DebuggerPausedLocation location)
        {
            // With no listener set, or after Detach or RemoveListener, the pause is dropped.
            listener?.OnDebugerPaused(location);
        }

        public bool RunAppsInSeparateProcess => true;
        
        public void Resume()
        {
            debuggerVM.Resume();
        }

        public void Detach()
        {
            if (debuggerVM != null)
            {
                try
                {
                    // Cleared before detaching so pauses raised during detach are not forwarded.
                    listener = null;
                    debuggerVM.DetachAsync().Wait();
                }
                catch
                { }

                // Runs even when DetachAsync threw, because that exception is swallowed above.
                debuggerVM.DebuggerPausedFirstChance -= DebuggerVM_Paused;
                debuggerVM = null;
            }
        }

        public void SetChangeListener(IDebuggerStateChangeListener other)
        {
            listener = other;
        }

        public void RemoveListener(IDebuggerStateChangeListener debuggePausedListener)
        {
            // Clears whatever listener is set, whichever instance is passed in.
            listener = null;
        }

        private static NLog.ILogger logger = NLog.LogManager.GetLogger("IDEAPI");
    }
}
