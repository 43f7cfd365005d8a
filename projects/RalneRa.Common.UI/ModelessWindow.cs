using System.Windows;
using System.Windows.Interop;

namespace RalneRa.Common.UI
{
    public class ModelessWindow : Window
    {
        public ModelessWindow()
        {
            WindowBehaviors.SetDispatcherFrameManagedWindowFocus(this, true);
        }

        internal void WindowFocusHelper_FocusChanged(object sender, FocusChangedArgs e)
        {
            FocusBehaviors.SetHasDispatcherFrame(this, e.Hwnd == new WindowInteropHelper(this).Handle);
        }
    }
}
