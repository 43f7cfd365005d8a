using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Licensing;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Tools;

namespace RalneRa.UI.Main.Commands.EditorCommands
{
    /// <summary>Sends the current document's prompt (a comment line) to the GPT service and puts the answer into the document.</summary>
    internal class InvokeGptCopilotCommand(Workspace2 workspace, IGptService gptService, IDialogService dialogService, EventAggregator eventAggregator, QSLicenser licenser)
        : RalneRaCommand(dialogService)
    {
        public override bool CanExecute() => workspace.CurrentDocument != null;

        protected override Task DoExecuteAsync()
        {
            licenser.EnsureAccess(Features.GptCopilot);
            return CompleteAsync(workspace.CurrentDocument);
        }

        internal async Task CompleteAsync(TxtFileItem document)
        {
            var messages = document.GetPromptMessages();
            if (messages == null)
                return;
            document.ApplyCompletion(await gptService.GetCompletionAsync(messages));
        }
    }
}
