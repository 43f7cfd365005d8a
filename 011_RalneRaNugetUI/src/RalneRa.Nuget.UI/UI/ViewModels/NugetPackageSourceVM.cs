/*
 * Wraps one package source for the sources editor, exposing its fields plus open-editor, enable,
 * disable, toggle and delete commands. Every property setter stores the value and then calls the
 * owning EditSourcesVM's Save, which persists the whole source list, so edits take effect without
 * a separate save step. Name changes pass through ValidateName first, which keeps names non-empty
 * and distinct from the reserved names and from the names currently in the list.
 */
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI.Commands;
using RalneRa.Nuget.UI.Commands.SourcesEditorCommands;
using RalneRa.NuGet;
using RalneRa.Tools;
using RalneRa.Tools.Sync;
using Thingie.WPF;

namespace RalneRa.Nuget.UI;

public class NugetPackageSourceVM : ChangeNotifierBase
{
	/// <summary>
	/// Names treated as taken even when no source uses them; ValidateName renumbers any name equal
	/// to one of these.
	/// </summary>
	private readonly string[] reservedSourceNames = { "All", "RalneRa Official Feed" };

	private readonly EditSourcesVM editSourcesVM;

	private FeedTypes feedType;

	private bool isEnabled;
	private string name;
	private string password;
	private string source;
	private string username;

	public NugetPackageSourceVM(
		EditSourcesVM editSourcesVM,
		IDialogService dialogService,
		string name,
		string source,
		bool isEnabled,
		string username,
		string password,
		FeedTypes feedType
	)
	{
		this.editSourcesVM = editSourcesVM;
		this.name = name;
		this.source = source;
		this.isEnabled = isEnabled;
		this.username = username;
		this.password = password;
		this.feedType = feedType;
		new DispatcherSyncRunner();
		OpenSourceEditorCommand = new OpenSourceEditorCommand(this, editSourcesVM, dialogService);
		EnableSourceCommand = new EnableSourceCommand(this, dialogService);
		DisableSourceCommand = new DisableSourceCommand(this, dialogService);
		// Combines the disable and enable commands into one ToggleButtonCommand for a single
		// toggle control.
		ToggleSourceEnabledCommand = new ToggleButtonCommand(DisableSourceCommand, EnableSourceCommand);
		DeleteSourceCommand = new DeleteSourceCommand(this, editSourcesVM, dialogService);
	}

	public OpenSourceEditorCommand OpenSourceEditorCommand { get; }

	public EnableSourceCommand EnableSourceCommand { get; }

	public DisableSourceCommand DisableSourceCommand { get; }

	public ToggleButtonCommand ToggleSourceEnabledCommand { get; }

	public DeleteSourceCommand DeleteSourceCommand { get; }

	public string Name
	{
		get => name;
		set
		{
			var newValue = ValidateName(value);
			name = newValue;
			OnPropertyChanged(nameof(Name));
			editSourcesVM.Save();
		}
	}

	public string Source
	{
		get => source;
		set
		{
			source = value;
			OnPropertyChanged(nameof(Source));
			editSourcesVM.Save();
		}
	}

	public bool IsEnabled
	{
		get => isEnabled;
		set
		{
			isEnabled = value;
			OnPropertyChanged(nameof(IsEnabled));
			editSourcesVM.Save();
		}
	}

	public FeedTypes FeedType
	{
		get => feedType;
		set
		{
			feedType = value;
			OnPropertyChanged(nameof(FeedType));
			editSourcesVM.Save();
		}
	}

	public string Username
	{
		get => username;
		set
		{
			username = value;
			OnPropertyChanged(nameof(Username));
			editSourcesVM.Save();
		}
	}

	public string Password
	{
		get => password;
		set
		{
			password = value;
			editSourcesVM.Save();
		}
	}

	/// <summary>
	/// A null or empty name gets a fresh "Source {0}" name. A name equal to a reserved name or to
	/// any listed source's name is renumbered with the pattern name + "{0}" against both sets, so
	/// "All" becomes Next("All{0}", reserved plus listed names). Because this source's own current
	/// name is in Sources, re-entering an unchanged name is renumbered as well.
	/// </summary>
	private string ValidateName(string name)
	{
		if (string.IsNullOrEmpty(name))
			name = NumberedStringHelper.Next(@"Source {0}", editSourcesVM.Sources.Select(s => s.Name));

		if (reservedSourceNames.Contains(name) || editSourcesVM.Sources.Select(s => s.Name).Contains(name))
		{
			var newValues = reservedSourceNames.Concat(editSourcesVM.Sources.Select(s => s.Name));
			name = NumberedStringHelper.Next(name + "{0}", newValues);
		}

		return name;
	}
}
