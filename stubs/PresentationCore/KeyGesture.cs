// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF: it only lets classes whose
// signatures name this type load (the debugger commands' key gestures). Nothing here reads the keyboard.
namespace System.Windows.Input
{
    public class KeyGesture
    {
        public KeyGesture(Key key, ModifierKeys modifiers)
        {
        }
    }
}
