using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jot;
using Jot.Storage;
using RalneRa.Apps.Contract;
using RalneRa.Logging;
using RalneRa.Logging.UI;
using Xunit;

namespace RalneRa.Tests.UI
{
    public class LogViewerVMTests
    {
        private class ImmediateSyncRunner : ISyncRunner
        {
            public bool IsOnRunnerThread() => true;
            public void Run(Action func, bool runImmediatelyIfOnMainThread = true) => func();
            public Task RunAsync(Action func, bool isTaskInProgress = true) { func(); return Task.CompletedTask; }
            public T Eval<T>(Func<T> func, bool runImmediatelyIfOnMainThread = true) => func();
            public Task<T> EvalAsync<T>(Func<T> func, bool isTaskInProgress = true) => Task.FromResult(func());
            public void Enqueue(Action a, bool successCallBack = false) => a();
        }

        private static void AddAndWait(LogCollectorService collector, params LogItem[] items)
        {
            var added = 0;
            EventHandler<LogEventsAddedEventArgs> handler = (s, e) => Interlocked.Add(ref added, e.Entries.Count());
            collector.LogEventsAdded += handler;
            items.ToList().ForEach(collector.AddEntry);
            for (var i = 0; i < 100 && Volatile.Read(ref added) < items.Length; i++)
                Thread.Sleep(50);
            collector.LogEventsAdded -= handler;
        }

        [Fact]
        public void Entries_AreFilteredByLevel_AndTheLevelIsRestoredByJot()
        {
            var collector = new LogCollectorService(a => a());
            AddAndWait(collector, new LogItem { Level = 1, Message = "debug" }, new LogItem { Level = 2, Message = "info" }, new LogItem { Level = 4, Message = "error" });
            var store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var tracker = new Tracker(new JsonFileStore(store));

            var vm = new LogViewerVM("test", LogLevels.Info, collector, new ImmediateSyncRunner(), tracker);
            Assert.Equal(new[] { "info", "error" }, vm.Entries.Select(e => e.Message));

            vm.Level = LogLevels.Error;
            AddAndWait(collector, new LogItem { Level = 3, Message = "warn" }, new LogItem { Level = 4, Message = "error 2" });
            Assert.Equal(new[] { "error", "error 2" }, vm.Entries.Select(e => e.Message));

            var restored = new LogViewerVM("test", LogLevels.Info, collector, new ImmediateSyncRunner(), new Tracker(new JsonFileStore(store)));
            Assert.Equal(LogLevels.Error, restored.Level);
            Assert.Equal(new[] { "error", "error 2" }, restored.Entries.Select(e => e.Message));
        }
    }
}
