// Stand-in for the MDbg sample's engine (Microsoft.Samples.Debugging.MdbgEngine), which can't be had here, nor a debuggee CLR.
// MDbgEngine.Attach(pid) debugs the MDbgProcess that a test created with that id (see MDbgProcess.cs); the options decide
// whether the process stops on exceptions; the stop-reason classes are what MDbgProcess.StopReason holds after a stop.
namespace Microsoft.Samples.Debugging.MdbgEngine
{
    public class MDbgEngine
    {
        public MDbgOptions Options { get; } = new MDbgOptions();

        public MDbgProcess Attach(int processId, string version)
        {
            return MDbgProcess.Attach(processId, Options);
        }
    }

    public class MDbgOptions
    {
        public bool StopOnException { get; set; }

        public bool StopOnUnhandledException { get; set; } = true;
    }

    public class AttachCompleteStopReason { }

    public class StepCompleteStopReason { }

    public class BreakpointHitStopReason { }

    public class AsyncStopStopReason { }

    public class UserBreakStopReason { }

    public class ExceptionThrownStopReason { }

    public class UnhandledExceptionThrownStopReason { }

    public class EvalCompleteStopReason { }

    public class ProcessExitedStopReason { }
}
