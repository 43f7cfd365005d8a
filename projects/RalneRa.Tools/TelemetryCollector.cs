using System.Diagnostics;

namespace RalneRa.Tools
{
    public class TelemetryCollector
    {
        private readonly string appId;

        public TelemetryCollector(string appId)
        {
            this.appId = appId;
        }

        public static TelemetryCollector ForRalneRa { get; } = new TelemetryCollector("RalneRa");

        public bool IsEnabled { get; set; } = true;

        public void RegisterAppFeatureUsed(string category, string name)
        {
            if (IsEnabled)
                Trace.WriteLine($"Telemetry [{appId}] {category}: {name}");
        }

        public void RegisterPluginCommand(string command)
        {
            RegisterAppFeatureUsed("PluginCommand", command);
        }
    }
}
