using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Nuget.UI.ViewModels;
using RalneRa.NuGet;

namespace RalneRa.Nuget.UI;

internal class UpdateAvailableView(IPackageContainer localPackagesContainer, PackageHandler nugetClient, IDialogService dialogService)
	: InstalledPacakgesView(localPackagesContainer, nugetClient, dialogService)
{
	public override async Task UpdatePackagesListAsync(string search, CancellationToken cancellationToken)
	{
		await base.UpdatePackagesListAsync(search, cancellationToken);
		var packages = (ObservableCollection<PackageVM>)Packages;
		foreach (var package in packages.ToArray())
			if (!await package.IsUpdateAvailableAsync())
				packages.Remove(package);
	}
}
