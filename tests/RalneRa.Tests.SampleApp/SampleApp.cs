using System;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Data;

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
        public string Greet(string name) => $"Hello {name} #{++calls} from {AppDomain.CurrentDomain.FriendlyName}";
    }

    public class GreetCommand : ContextMenuCommand
    {
        private readonly IDialogService dialogService;

        public GreetCommand(IDialogService dialogService) : base("Greet")
        {
            this.dialogService = dialogService;
        }

        public override void Execute() => dialogService.ShowInfo("Hello", "Greet");
    }

    public class Greeter : ComponentBase
    {
        private readonly IDialogService dialogService;

        public Greeter(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        [EventHandler("Greet")]
        public void Greet(object name) => dialogService.ShowInfo($"Hello {name}", "Greet");
    }

    // The data context the event bindings need; events not found in it come from VBA.
    public class SampleData : AdHocDataContext
    {
        public override Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken) =>
            Task.FromResult<IEventNotifier2>(null);
    }
}
