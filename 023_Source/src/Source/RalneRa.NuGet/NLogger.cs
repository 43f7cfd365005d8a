/*
 * Adapts NuGet client logging to NLog, sending every call through the two-argument Log method into
 * one logger named "RalneRa.Nuget". Levels shift down one step: NuGet Debug becomes NLog Trace,
 * and Verbose, Minimal, Information and any other unlisted level become NLog Debug. Only Warning
 * and Error keep their severity. The async variants log synchronously and return a task that is
 * already complete.
 */
using System.Threading.Tasks;
using NLog;
using LogLevel = NuGet.Common.LogLevel;
using ILogger = NuGet.Common.ILogger;
using ILogMessage = NuGet.Common.ILogMessage;

namespace RalneRa.NuGet
{
    public class NLogger : ILogger
    {
        private NLog.ILogger nlogger = LogManager.GetLogger("RalneRa.Nuget");
        public void Log(LogLevel level, string data)
        {
            // Information has no case here, so LogInformation and LogInformationSummary fall to
            // the default branch and are written at NLog Debug level.
            switch (level)
            {
                case LogLevel.Debug:
                    nlogger.Trace(data);
                    break;
                case LogLevel.Verbose:
                    nlogger.Debug(data);
                    break;
                case LogLevel.Minimal:
                    nlogger.Debug(data);
                    break;
                case LogLevel.Warning:
                    nlogger.Warn(data);
                    break;
                case LogLevel.Error:
                    nlogger.Error(data);
                    break;
                default:
                    nlogger.Debug(data);
                    break;
            }
                

        }

        public void Log(ILogMessage message)
        {
            Log(message.Level, message.Message);
        }

        public Task LogAsync(LogLevel level, string data)
        {

            Log(level, data);
            // The message has already been written by this point, so the returned task carries no
            // pending work.
            return Task.CompletedTask;
        }

        public Task LogAsync(ILogMessage message)
        {

            Log(message.Level, message.Message);
            return Task.CompletedTask;
        }

        public void LogDebug(string data)
        {

            Log(LogLevel.Debug, data);
        }

        public void LogError(string data)
        {

            Log(LogLevel.Error, data);
        }

        public void LogInformation(string data)
        {

            Log(LogLevel.Information, data);
        }

        public void LogInformationSummary(string data)
        {
            Log(LogLevel.Information, data);
        }

        public void LogMinimal(string data)
        {

            Log(LogLevel.Minimal, data);
        }

        public void LogVerbose(string data)
        {

            Log(LogLevel.Verbose, data);
        }

        public void LogWarning(string data)
        {
            Log(LogLevel.Warning, data);
        }
    }
}
