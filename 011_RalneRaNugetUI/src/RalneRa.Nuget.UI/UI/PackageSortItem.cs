/*
 * Pairs a sort option's display text with an optional SortDescription, which is null for the
 * Relevance option.
 */
using System.ComponentModel;

namespace RalneRa.Nuget.UI;

public class PackageSortItem
{
	public string Text { get; set; }
	public SortDescription? SortDescription { get; set; }

	public PackageSortItem(string text, SortDescription? sortDescription)
	{
		Text = text;
		SortDescription = sortDescription;
	}
}
