// Stand-in for WPF's PresentationFramework at run time under Mono, which has no WPF: it only lets classes whose
// signatures or fields name these types load (test doubles of IDialogService, for one). The projects compile
// against the real reference assemblies; tests copy this assembly next to them. Nothing here shows a window.
namespace System.Windows
{
    public class Window
    {
    }
}
