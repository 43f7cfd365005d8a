using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Nuget.UI.ViewModels;

namespace RalneRa.Nuget.UI.Commands;

internal class UpdateAllPackagesCommand(ObservableCollection<PackageVM> packages, IDialogService dialogService)
	: RalneRaCommand(dialogService)
{
	public override string Text => "Update all";

	public override bool CanExecute() => packages.Any();

	protected override async Task DoExecuteAsync()
	{
		foreach (var package in packages.ToArray())
			await package.UpdateAsync();
	}
}
