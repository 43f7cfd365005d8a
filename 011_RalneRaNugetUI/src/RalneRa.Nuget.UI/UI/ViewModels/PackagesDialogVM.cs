/*
 * Builds the packages dialog's view model: the installed, updates-available and online views plus
 * a parameters wrapper, all sharing one PackageHandler, package container and dialog service.
 */
using RalneRa.Apps.Contract;
using RalneRa.NuGet;

namespace RalneRa.Nuget.UI;

internal class PackagesDialogVM
{
	public PackagesDialogVM(
		PackageHandler nugetClient,
		IPackageContainer pakagesContainer,
		IDialogService dialogService,
		PackagesDialogMode mode
	)
	{
		DialogService = dialogService;
		Mode = mode;
		InstalledPackagesView = new InstalledPacakgesView(pakagesContainer, nugetClient, dialogService);
		UpdatesAvailableView = new UpdateAvailableView(pakagesContainer, nugetClient, dialogService);
		// Only the online view receives the mode's feed type, which limits its searches and its
		// source filters.
		OnlinePackagesView = new OnlinePackagesView(nugetClient, pakagesContainer, mode.FeedType, dialogService);
		Parameters = new PackagesDialogParametersWrapper(nugetClient, pakagesContainer, dialogService);
	}

	public IPackagesView InstalledPackagesView { get; }

	public IPackagesView UpdatesAvailableView { get; }

	public IPackagesView OnlinePackagesView { get; }

	public IDialogService DialogService { get; }

	public PackagesDialogMode Mode { get; }

	public PackagesDialogParametersWrapper Parameters { get; }
}
