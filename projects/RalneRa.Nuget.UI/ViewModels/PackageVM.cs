using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using NuGet.Versioning;
using RalneRa.Apps.Contract;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using Thingie.WPF;

namespace RalneRa.Nuget.UI.ViewModels;

public class PackageVM : ChangeNotifierBase
{
	private readonly PackageMetadata metadata;
	private readonly PackageHandler packageHandler;
	private readonly IPackageContainer packageContainer;
	private readonly IDialogService dialogService;
	private readonly Task<IList<string>> versionsTask;

	private bool isInstalled;
	private IList<string> versions = new List<string>();
	private string? selectedVersion;

	public PackageVM(
		PackageMetadata metadata,
		PackageHandler packageHandler,
		IPackageContainer packageContainer,
		IDialogService dialogService,
		long downloadCount = 0,
		string? source = null,
		Task<IList<string>>? versions = null
	)
	{
		this.metadata = metadata;
		this.packageHandler = packageHandler;
		this.packageContainer = packageContainer;
		this.dialogService = dialogService;
		DownloadCount = downloadCount;
		Source = source;
		versionsTask = versions ?? Task.FromResult<IList<string>>(new[] { metadata.Version });
		InstallCommand = new RelayCommand(_ => Run(() => InstallAsync(SelectedVersion!), "Install failed"), _ => SelectedVersion != null);
		UninstallCommand = new RelayCommand(_ => Run(UninstallAsync, "Uninstall failed"), _ => IsInstalled);
		LoadVersions();
	}

	public string Name => metadata.Name;

	public string Version => metadata.Version;

	public string Description => metadata.Description;

	public string Authors => metadata.Authors;

	public Uri IconUrl => metadata.IconUrl;

	public Uri ProjectUrl => metadata.ProjectUrl;

	public long DownloadCount { get; }

	public string? Source { get; }

	public ICommand InstallCommand { get; }

	public ICommand UninstallCommand { get; }

	public IList<string> Versions
	{
		get => versions;
		private set
		{
			versions = value;
			OnPropertyChanged(nameof(Versions));
		}
	}

	public string? SelectedVersion
	{
		get => selectedVersion;
		set
		{
			selectedVersion = value;
			OnPropertyChanged(nameof(SelectedVersion));
		}
	}

	public bool IsInstalled
	{
		get => isInstalled;
		set
		{
			isInstalled = value;
			OnPropertyChanged(nameof(IsInstalled));
		}
	}

	public async Task<bool> IsUpdateAvailableAsync()
	{
		return (await GetLatestVersionAsync()) is { } latest && latest > NuGetVersion.Parse(Version);
	}

	public async Task InstallAsync(string version)
	{
		await packageHandler.InstallPackageAsync(new PackageId(Name, version), packageContainer, CancellationToken.None);
		IsInstalled = true;
	}

	public async Task UpdateAsync()
	{
		if (await IsUpdateAvailableAsync())
			await InstallAsync((await GetLatestVersionAsync())!.ToNormalizedString());
	}

	public async Task UninstallAsync()
	{
		await packageContainer.RemovePackageAsync(Name, true);
		IsInstalled = false;
	}

	private async Task<NuGetVersion?> GetLatestVersionAsync()
	{
		try
		{
			return (await versionsTask).Select(NuGetVersion.Parse).Max();
		}
		catch (Exception)
		{
			return null;
		}
	}

	private async void LoadVersions()
	{
		if (await GetLatestVersionAsync() == null) return;
		Versions = await versionsTask;
		SelectedVersion = Versions.Contains(Version) ? Version : Versions.First();
	}

	private async void Run(Func<Task> action, string errorTitle)
	{
		try
		{
			await action();
		}
		catch (Exception ex)
		{
			dialogService.ShowError(ex.Message, errorTitle);
		}
	}
}
