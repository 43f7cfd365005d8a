// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF: it only lets classes whose
// signatures or fields name these types load (view models with Visibility properties, for one). The projects compile
// against the real reference assemblies; tests copy this assembly next to them. Nothing here draws anything.
namespace System.Windows
{
    public enum Visibility
    {
        Visible = 0,
        Collapsed = 2
    }
}
