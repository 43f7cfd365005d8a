using System.Windows.Media.Imaging;
using RalneRa.Apps;

namespace RalneRa.Connectors.UI.VM
{
    /// <summary>
    /// A remote as the dialogs show it: its name and logo.
    /// </summary>
    class RemoteVM
    {
        private readonly ResourceReader resourceReader;

        public RemoteVM(Remote remote, ResourceReader resourceReader)
        {
            Remote = remote;
            this.resourceReader = resourceReader;
        }

        public Remote Remote { get; }

        public string Name => Remote.Name;

        public BitmapImage Logo => resourceReader.ReadAsBitmapWPF(Remote.LogoImageName);
    }
}
