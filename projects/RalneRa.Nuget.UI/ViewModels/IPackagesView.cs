using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RalneRa.Nuget.UI.ViewModels;

namespace RalneRa.Nuget.UI;

public interface IPackagesView
{
	IEnumerable<PackageSortItem> SortOptions { get; }

	IEnumerable<IRepositoryFilter> RepositoryFilters { get; }

	IRepositoryFilter SelectedRepositoryFilter { get; set; }

	IEnumerable<PackageVM> Packages { get; }

	IEnumerable<ICommand> AllPackagesCommands { get; }

	Task UpdatePackagesListAsync(string search, CancellationToken cancellationToken);
}
