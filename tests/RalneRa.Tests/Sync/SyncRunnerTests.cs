using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using RalneRa.Apps.Contract;
using RalneRa.Tools.Sync;
using Xunit;

namespace RalneRa.Tests.Sync
{
    public class SyncRunnerTests
    {
        private static int CurrentThreadId => Thread.CurrentThread.ManagedThreadId;

        [Fact]
        public async Task DispatcherSyncRunner_RunsEvalsAndEnqueuesOnItsThread()
        {
            var created = new TaskCompletionSource<ISyncRunner>(TaskCreationOptions.RunContinuationsAsynchronously);
            var thread = new Thread(() =>
            {
                created.SetResult(new DispatcherSyncRunner());
                Dispatcher.Run();
            }) { IsBackground = true };
            thread.Start();
            var runner = await created.Task;
            var runnerThreadId = thread.ManagedThreadId;

            try
            {
                var ranOn = 0;
                runner.Run(() => ranOn = CurrentThreadId);
                Assert.Equal(runnerThreadId, ranOn);
                Assert.Equal(runnerThreadId, runner.Eval(() => CurrentThreadId));
                Assert.Equal(runnerThreadId, await runner.EvalAsync(() => CurrentThreadId));
                var enqueued = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
                runner.Enqueue(() => enqueued.SetResult(CurrentThreadId));
                Assert.Equal(runnerThreadId, await enqueued.Task);
                Assert.False(runner.IsOnRunnerThread());
                Assert.True(runner.Eval(() => runner.IsOnRunnerThread()));
                Assert.Throws<InvalidOperationException>(() => runner.Eval<int>(() => throw new InvalidOperationException()));
            }
            finally
            {
                Dispatcher.FromThread(thread).InvokeShutdown();
            }
        }

        [Fact]
        public async Task PassthroughSyncRunner_RunsInlineOnTheCallingThread()
        {
            ISyncRunner runner = new PassthroughSyncRunner();

            var (callerId, evalId, enqueuedId) = await Task.Run(() =>
            {
                var enqueued = 0;
                runner.Enqueue(() => enqueued = CurrentThreadId);
                return (CurrentThreadId, runner.Eval(() => CurrentThreadId), enqueued);
            });

            Assert.Equal(callerId, evalId);
            Assert.Equal(callerId, enqueuedId);
        }
    }
}
