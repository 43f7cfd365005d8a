using System.AddIn.Contract;
using System.AddIn.Pipeline;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// An app's settings page, handed to the host's configuration dialog across the AppDomain boundary.
    /// </summary>
    public class CustomControlConfig : MBRO
    {
        private readonly ConfigUI configUI;

        public CustomControlConfig(string appName, ConfigUI configUI)
        {
            AppName = appName;
            this.configUI = configUI;
        }

        public string AppName { get; }

        public INativeHandleContract NativeHandleContract => FrameworkElementAdapters.ViewToContractAdapter(configUI.Control);

        public void Save() => configUI.Save();
    }
}
