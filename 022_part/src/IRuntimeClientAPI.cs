/*
 * Declares the runtime client contract: running or debugging a workbook app by Rid or an extension
 * app by name, with an optional debugger channel and a separate-process flag, plus log and exit
 * listeners and a Disconnected event.
 */
namespace RalneRa.Runtime.Client
{
    using System;
    using RalneRa.Apps.Contract;
    using RalneRa.Logging;

    public interface IRuntimeClientAPI
    {
        void RegisterLogListener(ILogListener? logListener);
        void RegisterExitListener(IRuntimeExitListener? logListener);
        void DebugWorkbookApp(Rid location, Rid sourceCodeLocation, string? debuggerChannel, bool separateProcess);
        void RunWorkbookApp(Rid location);
        void DebugExtensionApp(string name, Rid sourceCodeLocation, string? debuggerChannel, bool separateProcess);
        void RunExtensionApp(string name);
        event EventHandler Disconnected;
    }

    public interface IRuntimeExitListener
    {
        void NotifyRuntimeExited();
    }
}
