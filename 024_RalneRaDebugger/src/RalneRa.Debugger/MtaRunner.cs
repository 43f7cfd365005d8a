/*
 * Runs queued delegates one at a time on a dedicated background thread in the MTA apartment and
 * lets callers await each result. Eval and Enque wrap the work in a Request, queue it and signal
 * the event. The worker loop started by Start drains the queue and sleeps on the event while the
 * queue is empty. Results and exceptions reach the caller through captured variables and a
 * per-request semaphore, and Status raises StateChanged on every change of phase.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace RalneRa.Debugger
{
    internal class MtaRunner
    {
        private static ILogger logger = LogManager.GetLogger("MtaRunner");
        private System.Threading.Thread t;
        private ConcurrentQueue<Request> requests = new ConcurrentQueue<Request>();
        /// <summary>
        /// Wakes the worker when a request arrives or Stop is called; because it is auto-reset, one
        /// Set releases one wait.
        /// </summary>
        private AutoResetEvent resetEvent = new AutoResetEvent(false);
        private bool stopFlag;
        private MtaRunnerStatus status;
        private readonly string name;

        private class Request
        {
            public Request(Action action, SemaphoreSlim semaphoreSlim, string description)
            {
                Action = action;
                SemaphoreSlim = semaphoreSlim;
                Description = description;
            }

            public Action Action { get; }
            public SemaphoreSlim SemaphoreSlim { get; }
            public string Description { get; }
        }

        public MtaRunner(string name)
        {
            this.name = name;
        }

        public MtaRunnerStatus Status
        {
            get { return status; }
            private set
            {
                // Raising the event only on a real change keeps the worker loop's repeated
                // assignments from firing duplicate events.
                if (status!=value)
                {
                    status = value;
                    StateChanged?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        public event System.EventHandler StateChanged;

        private void Log(string message)
        {
            logger.Trace("(" + name + "): " + message);
        }

        public Task Enque(System.Action action, string description)
        {
            // Goes through Eval with a dummy string result, so the Task completes after the action
            // runs and faults the same way Eval does.
            return Eval(() =>
            {
                action();
                return string.Empty;
            }, description);
        }

        public async Task<T> Eval<T>(Func<T> function, string description)
        {
            // Starts at zero with a maximum of one, so the caller waits for the single Release
            // made after the function runs.
            var opSemaphore = new SemaphoreSlim(0, 1);
            var res = default(T);
            System.Exception exception = null;
            var req = new Request(() =>
            {
                try
                {
                    res = function();
                }
                catch (System.Exception ex)
                {
                    exception = ex;
                }
                finally
                {
                    // Released in finally so the awaiting caller resumes even when the function
                    // throws.
                    opSemaphore.Release();
                }
            }, opSemaphore, description);

            requests.Enqueue(req);
            resetEvent.Set();
            await opSemaphore.WaitAsync();

            // An exception caught on the worker thread is rethrown here, on the caller's side.
            if (exception!=null)
            {
                throw exception;
            }

            return res;
        }

        public void Start()
        {
            stopFlag = false;
            t = new System.Threading.Thread(() =>
            {
                Status = MtaRunnerStatus.Working;
                while (!stopFlag)
                {
                    if (requests.TryDequeue(out var req))
                    {
                        req.Action();
                        Log("Request executed: " + req.Description);
                        // The loop checks the queue again before waiting, so requests queued in
                        // the meantime are still picked up.
                        resetEvent.Reset();
                    }
                    else
                    {
                        Status = MtaRunnerStatus.Stopped;
                        // While idle, Status reads Stopped and the worker blocks here until Enque,
                        // Eval or Stop signals.
                        resetEvent.WaitOne();
                        if (!stopFlag)
                        {
                            Status = MtaRunnerStatus.Working;
                        }
                        else
                        {
                            Status = MtaRunnerStatus.NotStarted;
                        }
                    }
                }
            });
            t.IsBackground = true;
            // The apartment state has to be set before Start, and a background thread does not
            // keep the process alive.
            t.SetApartmentState(ApartmentState.MTA);
            t.Start();
        }

        public void Stop(bool force)
        {
            if (force)
            {
                t?.Abort();
                Status = MtaRunnerStatus.NotStarted;
            }
            else
            {
                // Graceful stop: the loop ends at its next flag check, and the Set wakes an idle
                // worker so it sees the flag.
                stopFlag = true;
                resetEvent.Set();
            }
        }
    }
}
