// Stand-in for WPF's PresentationFramework at run time under Mono, which has no WPF: it only lets classes whose
// signatures or fields name these types load (test doubles of IDialogService, for one), and the window properties an
// app's settings tracker names (AppBase tracks every window's position, size and state). The projects compile against
// the real reference assemblies; tests copy this assembly next to them. Nothing here shows a window.
namespace System.Windows
{
    public class FrameworkElement
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class Window : FrameworkElement
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public WindowState WindowState { get; set; }
    }

    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }
}
