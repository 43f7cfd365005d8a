/*
 * Locates the Excel Application object behind a window handle and supplies it to the synced
 * accessor base. The constructors give candidate top-level windows, which are tried in order the
 * first time the Application is needed; a Lazy then keeps the result or the failure. For each
 * window, GetApplicationFromWindow walks the child windows, gets an IDispatch object from each
 * EXCEL7 window through the accessibility API, and reads its Application property, either directly
 * or through Workbook when that is allowed.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace RalneRa.Tools.Excel
{
    public class HwndExcelAccessor : SyncedExcelAccessorBase
    {
        /// <summary>
        /// Takes the main window handle of every process named excel; the process list is read
        /// here, but because Select is deferred, each MainWindowHandle is read only when the Lazy
        /// first runs.
        /// </summary>
        public HwndExcelAccessor(ISyncRunner syncRunner)
            : this(Process.GetProcessesByName("excel").Select(p => p.MainWindowHandle), syncRunner)
        {
        }

        public HwndExcelAccessor(IntPtr hwnd, ISyncRunner syncRunner)
            : this(new[] { hwnd }, syncRunner)
        {
        }

        public HwndExcelAccessor(IEnumerable<IntPtr> hwndsToTry, ISyncRunner syncRunner)
            : base(syncRunner)
        {
            // Lazy uses its default thread-safe mode, so the factory runs once, and if it throws,
            // every later GetApplication call rethrows the same exception.
            this.appLazy = new Lazy<Application>(() =>
            {
                foreach(var hwnd in hwndsToTry)
                {
                    // Protected windows are accepted here, and the out flag is discarded.
                    var app = (Application)GetApplicationFromWindow(hwnd, true, out _);
                    if (app != null)
                    {
                        return app;
                    }
                }
                throw new EntryPointNotFoundException("Could not find Excel Application COM instance!");
            });
        }

        protected override Application GetApplication()
        {
            return this.appLazy.Value;
        }

        private Lazy<Application> appLazy;

        // using various WinAPI voodoo
        private static readonly byte[] IID_IDispatchBytes = new Guid("{00020400-0000-0000-C000-000000000046}").ToByteArray();
        private static readonly CultureInfo _enUsCulture = CultureInfo.InvariantCulture;

        public static object GetApplicationFromWindow(IntPtr hWndMain, bool allowProtected, out bool isProtected)
        {
            object app = null;
            StringBuilder cname = new StringBuilder(256);
            bool localIsProtected = false;
            EnumChildWindows(hWndMain, (IntPtr hWndEnum, IntPtr param) =>
            {
                GetClassNameW(hWndEnum, cname, cname.Capacity);
                if (cname.ToString() != "EXCEL7")
                {
                    return true;
                }
                IntPtr zero = IntPtr.Zero;
                // A non-zero HRESULT means this window gives no object, so the search moves on.
                if (AccessibleObjectFromWindow(hWndEnum, 4294967280U, IID_IDispatchBytes, ref zero) != 0)
                {
                    return true;
                }
                // GetObjectForIUnknown gives a runtime callable wrapper that holds its own
                // reference, so the reference from AccessibleObjectFromWindow on the raw pointer
                // is released at once.
                object objectForIUnknown = Marshal.GetObjectForIUnknown(zero);
                Marshal.Release(zero);
                try
                {
                    if (DispatchHelper.HasProperty(objectForIUnknown, "Application"))
                    {
                        app = objectForIUnknown.GetType().InvokeMember("Application", BindingFlags.GetProperty, null, objectForIUnknown, null, _enUsCulture);
                    }
                    else if (allowProtected)
                    {
                        // Fallback through the object's Workbook property; the window counts as
                        // protected only if this succeeds, and a failure lets the search continue.
                        try
                        {
                            object obj2 = objectForIUnknown.GetType().InvokeMember("Workbook", BindingFlags.GetProperty, null, objectForIUnknown, null, _enUsCulture);
                            app = obj2.GetType().InvokeMember("Application", BindingFlags.GetProperty, null, obj2, null, _enUsCulture);
                            localIsProtected = true;
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        localIsProtected = true;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Runs whether or not a property read threw, so the accessible object's
                    // wrapper is released on every path once it exists.
                    Marshal.ReleaseComObject(objectForIUnknown);
                }
                // Stops the enumeration at the first window that yields an Application or is
                // flagged as protected; with allowProtected false, a protected first EXCEL7 window
                // ends the search with null and isProtected true.
                return app == null && !localIsProtected;
            }, IntPtr.Zero);
            isProtected = localIsProtected;
            return app;
        }

        private delegate bool EnumThreadWindowsCallback(IntPtr hwnd, IntPtr param);

        private delegate bool EnumWindowsCallback(IntPtr hwnd, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsCallback callback, IntPtr param);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassNameW(IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder buf, int nMaxCount);

        [DllImport("Oleacc.dll")]
        private static extern int AccessibleObjectFromWindow(IntPtr hwnd, uint dwObjectID, byte[] riid, ref IntPtr ptr);

        private static class DispatchHelper
        {
            /// <summary>
            /// Asks the object's IDispatch for the name's dispatch id, passing an empty interface
            /// id and the locale 1033; the result is true only when GetIDsOfNames returns 0.
            /// </summary>
            public static bool HasProperty(object dispatchObject, string name)
            {
                var dispatchImpl = dispatchObject as IDispatch;
                if (dispatchImpl == null)
                {
                    return false;
                }
                // The static one-slot arrays are refilled on each call, so two calls must not run
                // at once.
                names[0] = name;
                var riid = Guid.Empty;
                return ((IDispatch)dispatchImpl).GetIDsOfNames(ref riid, DispatchHelper.names, 1U, 1033, DispatchHelper.ids) == 0;
            }

            private const int S_OK = 0;
            private const int LcidUsEnglish = 1033;

            private static string[] names = new string[1];

            private static int[] ids = new int[1];
            /// <summary>
            /// With InterfaceIsIUnknown and PreserveSig, these methods map in this order onto the
            /// vtable slots after IUnknown, and each returns an HRESULT instead of throwing.
            /// </summary>
            [ComImport]
            [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
            [Guid("00020400-0000-0000-C000-000000000046")]
            private interface IDispatch
            {
                [MethodImpl(MethodImplOptions.PreserveSig)]
                int GetTypeInfoCount(out int Count);

                [MethodImpl(MethodImplOptions.PreserveSig)]
                int GetTypeInfo([MarshalAs(UnmanagedType.U4)] int iTInfo, [MarshalAs(UnmanagedType.U4)] int lcid, out ITypeInfo typeInfo);

                [MethodImpl(MethodImplOptions.PreserveSig)]
                int GetIDsOfNames(ref Guid riid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] rgsNames, uint cNames, int lcid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 2)] int[] rgDispId);

                [MethodImpl(MethodImplOptions.PreserveSig)]
                int Invoke(int dispIdMember, ref Guid riid, uint lcid, ushort wFlags, ref System.Runtime.InteropServices.ComTypes.DISPPARAMS pDispParams, out object pVarResult, ref System.Runtime.InteropServices.ComTypes.EXCEPINFO pExcepInfo, out uint pArgErr);
            }
        }
    }
}
