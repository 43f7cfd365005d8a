using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;

namespace RalneRa.Nuget.UI.Commands.SourcesEditorCommands;

public class EnableSourceCommand(NugetPackageSourceVM source, IDialogService dialogService) : RalneRaCommand(dialogService)
{
	public override string Text => "Enable";

	public override bool CanExecute() => !source.IsEnabled;

	protected override Task DoExecuteAsync()
	{
		source.IsEnabled = true;
		OnChanged();
		return Task.CompletedTask;
	}
}
