using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;

namespace RalneRa.Nuget.UI.Commands.SourcesEditorCommands;

public class DeleteSourceCommand(NugetPackageSourceVM source, EditSourcesVM editSourcesVM, IDialogService dialogService)
	: RalneRaCommand(dialogService)
{
	public override string Text => "Delete";

	protected override Task DoExecuteAsync()
	{
		if (dialogService.ShowDialogYN($"Delete the source '{source.Name}'?", Text))
		{
			editSourcesVM.CloseFlyout();
			editSourcesVM.Sources.Remove(source);
			editSourcesVM.Save();
		}
		return Task.CompletedTask;
	}
}
