using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;

namespace RalneRa.Nuget.UI.Commands.SourcesEditorCommands;

public class OpenSourceEditorCommand(NugetPackageSourceVM source, EditSourcesVM editSourcesVM, IDialogService dialogService)
	: RalneRaCommand(dialogService)
{
	public override string Text => "Edit";

	protected override Task DoExecuteAsync()
	{
		editSourcesVM.OpenFlyout(source);
		return Task.CompletedTask;
	}
}
