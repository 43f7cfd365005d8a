/*
 * Defines the two fixed dialog modes, Extensions and Packages, each with its titles and flags and
 * a feed type worked out from which kinds of item it shows.
 */
using System;
using RalneRa.NuGet;

namespace RalneRa.Nuget.UI;

public class PackagesDialogMode
{
	public static PackagesDialogMode Extensions =
		new("Extensions", "Manage RalneRa Extensions", false, true, false);

	public static PackagesDialogMode Packages = new("Packages", "Manage Project Dependencies", false, false, true);

	private PackagesDialogMode(
		string name,
		string title,
		bool supportsPackageDisabling,
		bool showExtensions,
		bool showPackages
	)
	{
		Name = name;
		Title = title;
		SupportsPackageDisabling = supportsPackageDisabling;
		ShowExtensions = showExtensions;
		ShowPackages = showPackages;

		// Showing both kinds maps to PackagesAndExtensions and one kind maps to its own feed type,
		// so Extensions gets RalneRaExtensions and Packages gets NugetPackages; showing neither
		// throws.
		if (showExtensions && showPackages)
			FeedType = FeedTypes.PackagesAndExtensions;
		else if (showExtensions)
			FeedType = FeedTypes.RalneRaExtensions;
		else if (showPackages)
			FeedType = FeedTypes.NugetPackages;
		else
			throw new ArgumentException("Must show either packages or extensions");
	}

	public string Name { get; }

	public string Title { get; }

	public bool SupportsPackageDisabling { get; }

	public bool ShowExtensions { get; }

	public bool ShowPackages { get; }

	public FeedTypes FeedType { get; }

	public string MyPackagesTitle => "My " + Name;

	public string BrowsePackagesTitle => "Browse " + Name;
}
