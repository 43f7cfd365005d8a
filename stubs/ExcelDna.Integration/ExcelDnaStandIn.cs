// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// what Excel and Excel-DNA do around an add-in: Load opens it on Excel's main thread (a thread of the stand-in's own that
// runs queued macros one after another).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using ExcelDna.Integration.CustomUI;

namespace ExcelDna.Integration
{
    public static class ExcelDnaStandIn
    {
        private static readonly Lazy<MacroThread> mainThread = new Lazy<MacroThread>(() => new MacroThread());
        internal static readonly List<RibbonUI> ribbons = new List<RibbonUI>();

        internal static MacroThread MainThread => mainThread.Value;

        public static IReadOnlyList<RibbonUI> Ribbons => ribbons;

        public static void Load(object application, string xllPath, IExcelAddIn addIn)
        {
            ExcelDnaUtil.Application = application;
            ExcelDnaUtil.XllPath = xllPath;
            MainThread.Send(addIn.AutoOpen);
        }

        internal sealed class MacroThread
        {
            private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            private readonly Thread thread;

            public MacroThread()
            {
                thread = new Thread(Loop) { IsBackground = true, Name = "Excel" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }

            public void Post(Action action)
            {
                queue.Add(action);
            }

            public void Send(Action action)
            {
                if (Thread.CurrentThread == thread)
                {
                    action();
                    return;
                }
                ExceptionDispatchInfo error = null;
                using (var done = new ManualResetEventSlim())
                {
                    queue.Add(() =>
                    {
                        try { action(); }
                        catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                        finally { done.Set(); }
                    });
                    done.Wait();
                }
                error?.Throw();
            }

            private void Loop()
            {
                SynchronizationContext.SetSynchronizationContext(new ExcelSynchronizationContext());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Queued macro failed: " + e);
                    }
                }
            }
        }
    }
}
