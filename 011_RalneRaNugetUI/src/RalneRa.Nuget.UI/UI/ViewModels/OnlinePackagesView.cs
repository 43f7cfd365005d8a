/*
 * Searches the registered package sources for one feed type and turns the hits into PackageVMs,
 * marking those already in the local package container as installed. The repository filter list
 * starts with an "All" filter, followed by one filter per registered source whose feed type
 * matches, and the "All" filter is selected by default. UpdatePackagesListAsync asks the
 * PackageHandler to search only the sources the selected filter allows, then builds a new list and
 * assigns it to Packages once the loop finishes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneRa.Apps.Contract;
using RalneRa.Nuget.UI.ViewModels;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;

namespace RalneRa.Nuget.UI;

internal class OnlinePackagesView : IPackagesView
{
	private readonly IPackageContainer localPackagesContainer;
	private readonly PackageHandler nugetClient;
	private readonly FeedTypes feedType;
	private readonly IDialogService dialogService;

	private IEnumerable<PackageVM> packages;

	public OnlinePackagesView(
		PackageHandler nugetClient,
		IPackageContainer localPackagesContainer,
		FeedTypes feedTypes,
		IDialogService dialogService
	)
	{
		SortOptions = new PackageSortItem[]
		{
			new("Relevance", null),
			new("Name A-Z", new SortDescription("Name", ListSortDirection.Ascending)),
			new("Name Z-A", new SortDescription("Name", ListSortDirection.Descending)),
			new("Downloads 🡱", new SortDescription("DownloadCount", ListSortDirection.Ascending)),
			new("Downloads 🡳", new SortDescription("DownloadCount", ListSortDirection.Descending))
		};

		this.nugetClient = nugetClient;
		this.localPackagesContainer = localPackagesContainer;
		feedType = feedTypes;
		this.dialogService = dialogService;

		var specificRepositories = nugetClient.GetRegisteredSources()
			.Where(rs => (rs.FeedType & feedType) == feedType)
			.Select(rs => new SpecificRepositoryFilter(rs.Name));

		RepositoryFilters = new NopRepositoryFilter[]
		{
			new(nugetClient, feedTypes)
		}.Union<IRepositoryFilter>(specificRepositories);

		SelectedRepositoryFilter = RepositoryFilters.First();
	}

	public IEnumerable<PackageSortItem> SortOptions { get; }

	public IRepositoryFilter SelectedRepositoryFilter { get; set; }

	public IEnumerable<IRepositoryFilter> RepositoryFilters { get; }

	public IEnumerable<ICommand> AllPackagesCommands { get; }

	public IEnumerable<PackageVM> Packages => packages;

	public async Task UpdatePackagesListAsync(string search, CancellationToken cancellationToken)
	{
		var requestedRepositories = nugetClient.GetRegisteredSources()
			.Where(s => SelectedRepositoryFilter?.IsAllowed(s.Name) ?? true)
			.Select(s => s.Name)
			.ToHashSet();
		var packagesResult = await nugetClient.SearchPackagesAsync(
			search,
			cancellationToken,
			50,
			requestedRepositories,
			feedType
		);
		var list = new List<PackageVM>();
		// Keyed by the package id's name; two local packages with the same name make ToDictionary
		// throw.
		var localPackages = localPackagesContainer.GetPackagesList().ToDictionary(p => p.Metadata.GetPackageId().Name,
			p => p);
		foreach (var package in packagesResult)
			if (localPackages.TryGetValue(package.Id, out var localPackage))
			{
				var vm = new PackageVM(localPackage.Metadata, nugetClient, localPackagesContainer, dialogService,
					versions: GetVersions(nugetClient, localPackage))
				{
					IsInstalled = true
				};
				list.Add(vm);
			}
			else
			{
				var vm = new PackageVM(
					new PackageMetadata(package.Id, package.Version, package.Description, package.Summary,
						package.Authors, package.Tags, package.IconUrl, package.ProjectUrl),
					nugetClient,
					localPackagesContainer,
					dialogService,
					package.DownloadCount,
					package.Source,
					package.GetVersions()
				);
				list.Add(vm);
			}

		// Packages changes only here, after the whole list is built, so readers see the previous
		// results until the search completes.
		packages = list;
	}

	private async Task<IList<string>> GetVersions(PackageHandler packageHandler, Dependency d)
	{
		var packageId = d.Metadata.GetPackageId();
		return (await packageHandler.GetPackageVersions(packageId, false, default)).Select(n => n.ToNormalizedString()).ToList();
	}
}
