using RalneRa.Apps;
using RalneRa.Apps.Contract;

namespace RalneRa.Tests.SampleApp
{
    // A small app built on the SDK, loaded by the runtime tests.
    public class SampleApp : AppBase
    {
        public SampleApp(IAppHost host) : base(host)
        {
        }
    }

    public class Greetings
    {
        private int calls;

        [ExcelFunction(Name = "SAMPLE.GREET"), Cached]
        public string Greet(string name) => $"Hello {name} #{++calls}";
    }
}
