using System;
using System.Threading.Tasks;

namespace RalneRa.Apps.Contract
{
    public interface ISyncRunner
    {
        bool IsOnRunnerThread();

        void Run(Action func, bool runImmediatelyIfOnMainThread = true);

        Task RunAsync(Action func, bool isTaskInProgress = true);

        T Eval<T>(Func<T> func, bool runImmediatelyIfOnMainThread = true);

        Task<T> EvalAsync<T>(Func<T> func, bool isTaskInProgress = true);

        void Enqueue(Action a, bool successCallBack = false);
    }
}
