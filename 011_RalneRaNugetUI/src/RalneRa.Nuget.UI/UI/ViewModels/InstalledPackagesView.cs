/*
 * Lists the packages held in the local package container as installed PackageVMs, keeping those
 * whose name contains the search text, compared in lower case. The list lives in one
 * ObservableCollection that is also handed to the update-all and uninstall-all commands, so each
 * refresh clears and refills it in place instead of replacing it. Each refresh also subscribes to
 * every loaded item so that a package whose IsInstalled turns false removes itself from the list.
 * No repository filters are offered.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Nuget.UI.Commands;
using RalneRa.Nuget.UI.ViewModels;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;

namespace RalneRa.Nuget.UI;

internal class InstalledPacakgesView : IPackagesView
{
	private readonly IPackageContainer localPackagesContainer;
	private readonly PackageHandler nugetClient;
	private readonly IDialogService dialogService;

	private ObservableCollection<PackageVM> packagesObservableCollection = new();

	public InstalledPacakgesView(IPackageContainer localPackagesContainer, PackageHandler nugetClient,
		IDialogService dialogService)
	{
		this.localPackagesContainer = localPackagesContainer;
		this.nugetClient = nugetClient;
		this.dialogService = dialogService;
		RepositoryFilters = new IRepositoryFilter[0];
		// Installed packages only support sorting by name.
		SortOptions = new PackageSortItem[]
		{
			new("Name A-Z", new SortDescription("Name", ListSortDirection.Ascending)),
			new("Name Z-A", new SortDescription("Name", ListSortDirection.Descending))
		};
		// Both commands get the same collection instance that Packages exposes, so they act on
		// whatever the last refresh loaded.
		AllPackagesCommands = new ICommand[]
		{
			new WpfQsCommand(new UpdateAllPackagesCommand(packagesObservableCollection, dialogService)),
			new WpfQsCommand(new UninstallAllPackagesCommand(packagesObservableCollection, dialogService))
		};
	}

	public IEnumerable<PackageSortItem> SortOptions { get; }

	public IEnumerable<IRepositoryFilter> RepositoryFilters { get; }

	public IEnumerable<PackageVM> Packages => packagesObservableCollection;
	public IRepositoryFilter SelectedRepositoryFilter { get; set; }
	public IEnumerable<ICommand> AllPackagesCommands { get; }

	public virtual Task UpdatePackagesListAsync(string search, CancellationToken cancellationToken)
	{
		var packages = localPackagesContainer.GetPackagesList()
			.Where(p => p.Metadata.Name.ToLower().Contains(search.ToLower()))
			.Select(d => new PackageVM(
				d.Metadata,
				nugetClient,
				localPackagesContainer,
				dialogService,
				versions: GetVersions(nugetClient, d))
			{
				IsInstalled = true
			}).ToList();

		packagesObservableCollection.Clear();
		packages.ForEach(r => packagesObservableCollection.Add(r));

		var packagesArray = packagesObservableCollection.ToArray();
		foreach (var package in packagesArray)
			package.PropertyChanged += (s, e) =>
			{
				// Only a change of IsInstalled to false drops the item; other property changes are
				// ignored.
				if (e.PropertyName == nameof(PackageVM.IsInstalled))
					if (!package.IsInstalled)
						packagesObservableCollection.Remove(package);
			};

		// All work above is synchronous; the completed task only satisfies the asynchronous
		// signature.
		return Task.CompletedTask;
	}

	/// <summary>
	/// Starts a lookup of every version of the package id and returns them as normalized strings;
	/// the caller hands this Task to PackageVM without awaiting it.
	/// </summary>
	private async Task<IList<string>> GetVersions(PackageHandler packageHandler, Dependency d)
	{
		var packageId = d.Metadata.GetPackageId();
		return (await packageHandler.GetPackageVersions(packageId, false, default)).Select(n => n.ToNormalizedString()).ToList();
	}
}
