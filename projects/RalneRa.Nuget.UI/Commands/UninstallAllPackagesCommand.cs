using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Nuget.UI.ViewModels;

namespace RalneRa.Nuget.UI.Commands;

internal class UninstallAllPackagesCommand(ObservableCollection<PackageVM> packages, IDialogService dialogService)
	: RalneRaCommand(dialogService)
{
	public override string Text => "Uninstall all";

	public override bool CanExecute() => packages.Any();

	protected override async Task DoExecuteAsync()
	{
		if (!dialogService.ShowDialogYN($"Uninstall all {packages.Count} packages?", Text))
			return;
		foreach (var package in packages.ToArray())
			await package.UninstallAsync();
	}
}
