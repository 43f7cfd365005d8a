/*
 * Exposes the configuration pages reported by ApplicationsManager as ICustomControlConfigVM items,
 * wrapping each one in a MarshalledCustomControlConfigVM.
 */
using RalneRa.Runtime.Library;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.XLL.Configuration
{
    class AppsConfigSource : IConfigsSource
    {
        private readonly ApplicationsManager applicationsManager;

        public AppsConfigSource(ApplicationsManager applicationsManager)
        {
            this.applicationsManager = applicationsManager;
        }

        public IEnumerable<ICustomControlConfigVM> GetConfigs()
        {
            // ToList builds the wrappers at once, so each call creates a fresh set.
            return applicationsManager.GetConfigurations().Select(x => new MarshalledCustomControlConfigVM(x)).ToList();
        }
    }
}
