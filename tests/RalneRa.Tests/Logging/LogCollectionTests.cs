using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;
using NLog.Config;
using RalneRa.Logging;
using Xunit;

namespace RalneRa.Tests.Logging
{
    public class LogCollectionTests
    {
        private class Listener : ILogListener
        {
            public readonly List<LogItem> Items = new List<LogItem>();
            public void AddEntry(LogItem item) => Items.Add(item);
        }

        [Fact]
        public void NLogEvents_ReachCollector_InBatches_AndForwardedListener()
        {
            var invoked = 0;
            var collector = new LogCollectorService(a => { invoked++; a(); });
            var batches = new List<int>();
            collector.LogEventsAdded += (s, e) => batches.Add(e.Entries.Count());
            var listener = new Listener();

            var config = new LoggingConfiguration();
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, new LogCollectorTarget(collector) { Layout = "${message}" });
            config.AddRule(LogLevel.Warn, LogLevel.Fatal, new ForwardToListenerTarget(listener) { Layout = "${message}" });
            var factory = new LogFactory { Configuration = config };
            var logger = factory.GetLogger("test");

            logger.Info("one");
            logger.Warn("two");
            for (var i = 0; i < 200 && batches.Sum() < 2; i++)
                Thread.Sleep(50);

            Assert.Equal(new[] { "one", "two" }, collector.Entries.Select(e => e.Message));
            Assert.Equal(LogLevel.Warn.Ordinal, collector.Entries.Last().Level);
            Assert.True(invoked >= 1);
            Assert.Equal(2, batches.Sum());
            Assert.Equal("two", Assert.Single(listener.Items).Message);
        }
    }
}
