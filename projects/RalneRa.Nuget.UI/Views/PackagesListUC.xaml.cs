using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using RalneRa.Nuget.UI.ViewModels;

namespace RalneRa.Nuget.UI;

public partial class PackagesListUC : UserControl
{
	private CancellationTokenSource? cancellation;

	public PackagesListUC()
	{
		InitializeComponent();
		Loaded += (s, e) => UpdatePackagesList();
	}

	private async void UpdatePackagesList()
	{
		if (DataContext is not IPackagesView view) return;
		cancellation?.Cancel();
		cancellation = new CancellationTokenSource();
		var token = cancellation.Token;
		try
		{
			await view.UpdatePackagesListAsync(searchBox.Text, token);
		}
		catch (OperationCanceledException)
		{
			return;
		}
		if (token.IsCancellationRequested) return;
		packagesList.ItemsSource = CollectionViewSource.GetDefaultView(view.Packages);
		ApplySort();
	}

	private void ApplySort()
	{
		if (packagesList.ItemsSource is not ICollectionView packages) return;
		packages.SortDescriptions.Clear();
		if ((sortBox.SelectedItem as PackageSortItem)?.SortDescription is { } sort) packages.SortDescriptions.Add(sort);
	}

	private void searchBox_TextChanged(object sender, TextChangedEventArgs e) => UpdatePackagesList();

	private void repositoryBox_SelectionChanged(object sender, SelectionChangedEventArgs e) => UpdatePackagesList();

	private void sortBox_SelectionChanged(object sender, SelectionChangedEventArgs e) => ApplySort();
}
