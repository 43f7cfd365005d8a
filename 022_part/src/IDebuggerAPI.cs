/*
 * Declares the debugger contract: attaching to a runner process with a source location, detaching,
 * resuming, and registering a listener that receives a DebuggerPausedLocation (path, line, method)
 * when execution pauses. It also defines FunctionKind, the four kinds FunctionManifestEntry uses.
 */
namespace RalneRa.Runtime.Client
{
    using System;
    using RalneRa.Apps.Contract;

    [Serializable]
    public class DebuggerPausedLocation
    {
        public DebuggerPausedLocation(string path, int line, string method)
        {
            Path = path;
            Line = line;
            Method = method;
        }

        public string Path { get; }
        public int Line { get; }
        public string Method { get; }
    }

    public enum FunctionKind { Sync, Async, Observable, Post }

    public interface IDebuggerStateChangeListener
    {
        void OnDebugerPaused(DebuggerPausedLocation location);
    }

    public interface IDebuggerAPI
    {
        bool RunAppsInSeparateProcess { get; }
        string Channel { get; }

        void Attach(int runnerProcessId, Rid sourceLocation);
        void Detach();
        void Resume();
        void SetChangeListener(IDebuggerStateChangeListener listener);
        void RemoveListener(IDebuggerStateChangeListener debuggePausedListener);
    }
}
