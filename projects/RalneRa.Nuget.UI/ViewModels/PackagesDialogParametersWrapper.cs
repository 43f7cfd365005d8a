using RalneRa.Apps.Contract;
using RalneRa.NuGet;

namespace RalneRa.Nuget.UI;

public class PackagesDialogParametersWrapper(PackageHandler packageHandler, IPackageContainer packageContainer, IDialogService dialogService)
{
	public PackageHandler PackageHandler { get; } = packageHandler;

	public IPackageContainer PackageContainer { get; } = packageContainer;

	public IDialogService DialogService { get; } = dialogService;
}
