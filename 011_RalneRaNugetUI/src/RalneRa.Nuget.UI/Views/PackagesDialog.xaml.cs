/*
 * Code-behind that sets its DataContext to a PackagesDialogVM built from the handler, package
 * container, dialog service and mode.
 */
using RalneRa.Apps.Contract;
using RalneRa.NuGet;

namespace RalneRa.Nuget.UI;

/// <summary>
/// Interaction logic for PackagesDialog.xaml
/// </summary>
public partial class PackagesDialog
{
	public PackagesDialog(
		PackageHandler packageHandler,
		IPackageContainer moduleRegistry,
		IDialogService dialogService,
		PackagesDialogMode mode
	)
	{
		InitializeComponent();
		DataContext = new PackagesDialogVM(packageHandler, moduleRegistry, dialogService, mode);
	}
}
