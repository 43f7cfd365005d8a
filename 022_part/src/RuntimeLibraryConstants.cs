/*
 * Builds a runtime client channel name; e.g. process id 42 gives "Runtime42".
 */
namespace RalneRa.Runtime.Client
{
    public static class RuntimeLibraryConstants
    {
        public static string GetRuntimeClientChannel(int processID) => $"Runtime{processID}";
    }
}
