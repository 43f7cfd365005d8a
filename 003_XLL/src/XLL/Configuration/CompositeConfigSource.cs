/*
 * Merges two config sources into one sequence, listing every page of the first before any page of
 * the second.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.XLL.Configuration
{
    class CompositeConfigSource : IConfigsSource
    {
        private readonly IConfigsSource a;
        private readonly IConfigsSource b;

        public CompositeConfigSource(IConfigsSource a, IConfigsSource b)
        {
            this.a = a;
            this.b = b;
        }

        public IEnumerable<ICustomControlConfigVM> GetConfigs()
        {
            // Both GetConfigs calls run right away, and Concat only defers walking their results.
            return a.GetConfigs().Concat(b.GetConfigs());
        }
    }
}
