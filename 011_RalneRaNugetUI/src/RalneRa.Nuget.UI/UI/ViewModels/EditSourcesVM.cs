/*
 * Keeps an editable list of source view models built from the PackageHandler's registered sources,
 * and writes the whole list back through UpdatePackageSources whenever Save runs. Sources is
 * loaded once, in the constructor. Each NugetPackageSourceVM holds a reference back to this object
 * and calls Save from its setters, so a single field edit persists every source.
 * IsSourceEditorOpen and NugetSourceEditingTarget raise change notifications so the editor flyout
 * can bind to them.
 */
using System.Collections.ObjectModel;
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.NuGet;
using RalneRa.Tools;
using Thingie.WPF;

namespace RalneRa.Nuget.UI;

public class EditSourcesVM : ChangeNotifierBase
{
	private readonly PackageHandler packageHandler;

	private ObservableCollection<NugetPackageSourceVM> sources;

	private bool isSourceEditorOpen;
	private NugetPackageSourceVM? nugetSourceEditingTarget;

	public EditSourcesVM(PackageHandler packageHandler, IDialogService dialogService)
	{
		this.packageHandler = packageHandler;
		DialogService = dialogService;
		ReloadSources();
	}

	private void ReloadSources()
	{
		Sources = new ObservableCollection<NugetPackageSourceVM>(
			packageHandler.GetRegisteredSources()
				.Select(s => new NugetPackageSourceVM(
					this,
					DialogService,
					s.Name,
					s.Source,
					s.IsEnabled,
					s.Username,
					s.Password,
					s.FeedType
				))
		);
	}

	public ObservableCollection<NugetPackageSourceVM> Sources
	{
		get => sources;
		private set
		{
			sources = value;
			OnPropertyChanged(nameof(Sources));
		}
	}

	public bool IsSourceEditorOpen
	{
		get => isSourceEditorOpen;
		set
		{
			isSourceEditorOpen = value;
			OnPropertyChanged(nameof(IsSourceEditorOpen));
		}
	}

	public NugetPackageSourceVM? NugetSourceEditingTarget
	{
		get => nugetSourceEditingTarget;
		set
		{
			nugetSourceEditingTarget = value;
			OnPropertyChanged(nameof(NugetSourceEditingTarget));
		}
	}

	public IDialogService DialogService { get; }

	public void New()
	{
		// Picks a name from the "Source {0}" pattern that no current source uses, then saves at
		// once so the new entry is persisted even if it is never edited.
		var name = NumberedStringHelper.Next(@"Source {0}", Sources.Select(s => s.Name));
		sources.Add(new NugetPackageSourceVM(this, DialogService, name, @"\\server\path", true, string.Empty,
			string.Empty, FeedTypes.PackagesAndExtensions));
		Save();
	}

	public void OpenFlyout(NugetPackageSourceVM nugetPackageSourceVM)
	{
		NugetSourceEditingTarget = nugetPackageSourceVM;
		// Toggles rather than opens: calling it while the editor is open closes it, though the
		// target is still replaced first.
		IsSourceEditorOpen = !IsSourceEditorOpen;
	}

	public void CloseFlyout()
	{
		IsSourceEditorOpen = false;
	}

	public void Save()
	{
		packageHandler.UpdatePackageSources(
			Sources.Select(s => new NugetFeed(s.Name, s.Source, s.IsEnabled, s.Username, s.Password, s.FeedType))
		);
	}
}
