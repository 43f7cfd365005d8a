using System;
using System.Windows;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;

namespace RalneRa
{
    /// <summary>The IDE's dialog service: its windows get the common styles.</summary>
    class DialogServiceWithResources(Func<IntPtr> hwndGetter, ISyncRunner syncRunner) : DialogService(hwndGetter, syncRunner)
    {
        protected override void SetupWindow(Window window, IntPtr hwnd)
        {
            base.SetupWindow(window, hwnd);
            WpfHelper.EnsureStylesLoaded(window);
        }
    }
}
