/*
 * Hosts the package sources editor. On load it builds an EditSourcesVM from the PackageHandler and
 * dialog service in the bound DialogParametersWrapper, and the add button calls New on it. The
 * password box is synced by hand because PasswordBox.Password is not a dependency property and
 * cannot be bound.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RalneRa.Common.UI;

namespace RalneRa.Nuget.UI;

/// <summary>
/// Interaction logic for EditSourcesUC.xaml
/// </summary>
public partial class EditSourcesUC : UserControlBase
{
	public static readonly DependencyProperty DialogParametersWrapperProperty =
		DependencyProperty.Register(
			nameof(DialogParametersWrapper),
			typeof(PackagesDialogParametersWrapper),
			typeof(EditSourcesUC),
			new PropertyMetadata()
		);

	public EditSourcesUC()
	{
		InitializeComponent();
		Loaded += EditSourcesUC_Loaded;
	}

	public PackagesDialogParametersWrapper? DialogParametersWrapper
	{
		get => (PackagesDialogParametersWrapper?)GetValue(DialogParametersWrapperProperty);
		set => SetValue(DialogParametersWrapperProperty, value);
	}

	private void EditSourcesUC_Loaded(object sender, RoutedEventArgs e)
	{
		// Runs on Loaded rather than in the constructor, once bindings have supplied
		// DialogParametersWrapper; in the designer no view model is created.
		if (!DesignerProperties.GetIsInDesignMode(this))
			viewerLayout.DataContext = new EditSourcesVM(
				DialogParametersWrapper!.PackageHandler,
				DialogParametersWrapper.DialogService
			);
	}

	private void addSource_Click(object sender, RoutedEventArgs e)
	{
		((EditSourcesVM)viewerLayout.DataContext).New();
	}

	private void passwordBox_LostFocus(object sender, RoutedEventArgs e)
	{
		// Setting Password also saves the whole source list through the owning EditSourcesVM.
		if (passwordBox.DataContext is NugetPackageSourceVM source) source.Password = passwordBox.Password;
	}

	private void passwordBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		passwordBox.Password = (passwordBox.DataContext as NugetPackageSourceVM)?.Password;
	}
}
