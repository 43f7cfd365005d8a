using NLog;
using NLog.Config;
using RalneRa.Apps.Contract;
using RalneRa.Logging;
using System;
using System.Threading.Tasks;

namespace RalneRa.XLL.Logging
{
    /// <summary>
    /// Component to open NLog asynchronously without blocking. Even if using an async task, this still helps us out by saving a lot of NLog.LogManager.GetLogger calls when running on another AppDomain (and thus, similar calls addressed to the main domain).
    /// Loggers are wrapped in a <see cref="BackgroundLogger"/> that may buffer the calls until the inner logger gets created.
    /// Also see: http://nlog-project.org/2015/08/18/performance-vs-safe-shutdown.html
    /// </summary>
    internal class BackgroundLogManager
    {
        private Task loadNLog;

        public BackgroundLogManager(LogCollectorService logCollectorService, RelayLogListener relayLogListener)
        {
            this.loadNLog = Task.Run(() =>
            {
                ConfigurationItemFactory.Default.Targets.RegisterDefinition("NLogEvent", typeof(LogCollectorTarget));
                NLog.Targets.Target.Register<ForwardToListenerTarget>("IDEPipeTarget");

                LogManager.Configuration.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Trace, new LogCollectorTarget(logCollectorService)
                {
                    Layout = "[RNT(${threadid}):${logger:shortName=false}] | ${message} | ${exception:format=tostring}"
                }));

                LogManager.Configuration.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Trace, new ForwardToListenerTarget(relayLogListener)
                {
                    Layout = "[RNT(${threadid}):${logger:shortName=false}] | ${message} | ${exception:format=tostring}"
                }));

                NLog.LogManager.ReconfigExistingLoggers();
            });
        }

        public IRalneRaLogger GetLogger(string name)
        {
            var background = new BackgroundLogger(this.loadNLog, name);
            return background;
        }

        async Task<ILogger> GetLoggerInternal(string name)
        {
            var l = LogManager.GetLogger(name);
            await loadNLog;
            return l;
        }
    }
}
