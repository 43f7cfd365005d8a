/*
 * Supplies a comparer that rates every pair of packages as equal, and two repository filters:
 * "All", which accepts any registered source of the given feed type, and one that accepts a single
 * source by exact name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Nuget.UI.ViewModels;
using RalneRa.NuGet;

namespace RalneRa.Nuget.UI;

internal class NopComparer : IComparer<PackageVM>, IComparer
{
	public int Compare(PackageVM? x, PackageVM? y)
	{
		return 0;
	}

	public int Compare(object x, object y)
	{
		return 0;
	}
}

internal class NopRepositoryFilter(PackageHandler nugetClient, FeedTypes feedType) : IRepositoryFilter
{
	public string Name { get; } = "All";

	public bool IsAllowed(string repositoryName)
	{
		// Reads the registered sources again on every call, so sources added after construction
		// are accepted too.
		return nugetClient.GetRegisteredSources().Where(s => (s.FeedType & feedType) == feedType)
			.Any(f => f.Name == repositoryName);
	}
}

internal class SpecificRepositoryFilter(string name) : IRepositoryFilter
{
	public string Name { get; } = name;

	public bool IsAllowed(string repositoryName)
	{
		return Name == repositoryName;
	}
}
