/*
 * Dialog service that, after the base window setup, makes sure the shared WPF styles are loaded on
 * each window it sets up.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using System;
using System.Windows;

namespace RalneRa.XLL.Services
{
    class DialogServiceWithResources : DialogService
    {
        public DialogServiceWithResources(Func<IntPtr> hwndGetter, ISyncRunner syncRunner) : base(hwndGetter, syncRunner)
        {
        }

        protected override void SetupWindow(Window window, IntPtr hwnd)
        {
            base.SetupWindow(window, hwnd);
            WpfHelper.EnsureStylesLoaded(window);
        }
    }
}
