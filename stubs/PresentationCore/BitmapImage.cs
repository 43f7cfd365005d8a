// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF: it only lets classes whose
// signatures or fields name these types load (the remoting proxy of LicensingServiceProvider, for one). The projects
// compile against the real reference assemblies; tests copy this assembly next to them. Nothing here draws an image.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }
}
