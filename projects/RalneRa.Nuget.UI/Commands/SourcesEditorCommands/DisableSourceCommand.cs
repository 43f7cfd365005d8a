using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;

namespace RalneRa.Nuget.UI.Commands.SourcesEditorCommands;

public class DisableSourceCommand(NugetPackageSourceVM source, IDialogService dialogService) : RalneRaCommand(dialogService)
{
	public override string Text => "Disable";

	public override bool CanExecute() => source.IsEnabled;

	protected override Task DoExecuteAsync()
	{
		source.IsEnabled = false;
		OnChanged();
		return Task.CompletedTask;
	}
}
