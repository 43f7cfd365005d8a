/*
 * Attaches to an Excel instance that is already running, found by its ProgID through ole32 and
 * oleaut32 calls, and serves it to the synced base accessor. The application object is looked up
 * lazily, on the first GetApplication call, and then reused. Each action or function given to
 * Enqueue, Eval or Run is wrapped before it reaches the base class. When a wrapped call throws a
 * COMException with one specific HRESULT, it sleeps a millisecond and retries instead of failing.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Tools.Excel;
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace RalneRa.Apps.Contract
{
    // The MarshalExcelAccessor access the Excel via the Marshal.
    public class MarshalExcelAccessor : SyncedExcelAccessorBase
    {
        /// <summary>
        /// Built in the constructor, but the lookup of the running Excel happens only when Value is
        /// first read, so any failure to find Excel surfaces at that read.
        /// </summary>
        Lazy<Microsoft.Office.Interop.Excel.Application> appLazy;

        public MarshalExcelAccessor(ISyncRunner syncRunner) : base(syncRunner)
        {
            appLazy = new Lazy<Microsoft.Office.Interop.Excel.Application>(() =>
            {
                return (Microsoft.Office.Interop.Excel.Application)GetActiveObject("Excel.Application");
            });
        }

        internal const string OLEAUT32 = "oleaut32.dll";
        internal const string OLE32 = "ole32.dll";

        // https://codereview.stackexchange.com/questions/183240/querying-a-running-instance-of-excel-using-c-marshal-or-p-invoke
        [DllImport(OLE32, EntryPoint = "CLSIDFromProgIDEx", PreserveSig = false), SuppressUnmanagedCodeSecurity, System.Security.SecurityCritical]
        private static extern void CLSIDFromProgIDEx([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

        /// <summary>
        /// With PreserveSig set to false, a failing HRESULT from these imports is thrown as an
        /// exception instead of being returned.
        /// </summary>
        [DllImport(OLE32, EntryPoint = "CLSIDFromProgID", PreserveSig = false), SuppressUnmanagedCodeSecurity, System.Security.SecurityCritical]
        private static extern void CLSIDFromProgID([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

        [DllImport(OLEAUT32, EntryPoint = "GetActiveObject", PreserveSig = false), SuppressUnmanagedCodeSecurity, System.Security.SecurityCritical]
        private static extern void GetActiveObject(ref Guid rclsid, IntPtr reserved, [MarshalAs(UnmanagedType.Interface)] out object ppunk);

        /// <summary>
        /// Resolves the ProgID to a CLSID, trying CLSIDFromProgIDEx first and falling back to
        /// CLSIDFromProgID on any exception. A failure in the fallback is not caught and reaches
        /// the caller.
        /// </summary>
        [System.Security.SecurityCritical]
        public static object GetActiveObject(string progID)
        {
            object obj = null;
            Guid clsid;

            try
            {
                CLSIDFromProgIDEx(progID, out clsid);
            }
            catch (Exception)
            {
                CLSIDFromProgID(progID, out clsid);
            }

            // Fetches the object registered as active for that CLSID; if none is registered, the
            // failing HRESULT is thrown rather than returning null.
            GetActiveObject(ref clsid, IntPtr.Zero, out obj);
            return obj;
        }

        protected override Microsoft.Office.Interop.Excel.Application GetApplication()
        {
            return appLazy.Value;
        }

        public override void Enqueue(Action<Microsoft.Office.Interop.Excel.Application> action, bool runImmediatelyIfPossible)
        {
            base.Enqueue(WrapAction(action), runImmediatelyIfPossible);
        }

        public override T Eval<T>(Func<Microsoft.Office.Interop.Excel.Application, T> func)
        {
            return base.Eval<T>(WrapFunction<T>(func));
        }

        public override void Run(Action<Microsoft.Office.Interop.Excel.Application> action)
        {
            base.Run(WrapAction(action));
        }

        private Action<Microsoft.Office.Interop.Excel.Application> WrapAction(Action<Microsoft.Office.Interop.Excel.Application> action)
        {
            return (_app) =>
            {
                // The loop ends only once the action completes, and any other exception escapes at
                // once. A rejected call re-runs the whole action from its start, so work done
                // before the rejection is repeated.
                bool done = false;
                while (!done)
                {
                    try
                    {
                        action(_app);
                        done = true;
                    }
                    catch (COMException ex) when (ex.HResult == unchecked((int)0x80010001))
                    {
                        // The retry count has no limit, so the caller stays blocked for as long as
                        // this HRESULT keeps occurring.
                        Thread.Sleep(1);
                    }
                }
            };
        }

        private Func<Microsoft.Office.Interop.Excel.Application, T> WrapFunction<T>(Func<Microsoft.Office.Interop.Excel.Application, T> action)
        {
            return (_app) =>
            {
                while (true)
                {
                    try
                    {
                        // Same retry as WrapAction, except that the loop ends by returning the
                        // function's result.
                        return action(_app);
                    }
                    catch (COMException ex) when (ex.HResult == unchecked((int)0x80010001))
                    {
                        Thread.Sleep(1);
                    }
                }
            };
        }
    }
}
