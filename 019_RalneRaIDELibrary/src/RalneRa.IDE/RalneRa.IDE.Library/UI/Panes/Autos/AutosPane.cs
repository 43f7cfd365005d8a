/*
 * Shows the debugger's Autos values as the top-level nodes of a tree, keeping one root node in
 * step with whichever collection DebuggerVM currently exposes. When the control loads, it binds
 * the root to Workspace.Autos and binds it again each time Workspace reports that Autos changed.
 * After that, add and remove notifications from the bound collection are copied onto the root's
 * children.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.TreeView;
using RalneRa.UI.Main;
using RalneRa.UI.Panes.Watch;

namespace RalneRa.UI.Panes.Autos
{
	/// <summary>
	/// Interaction logic for AutosPane.xaml
	/// </summary>
	public partial class AutosPane : UserControl
	{
		public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register(nameof(Workspace), typeof(DebuggerVM), typeof(AutosPane));
		
		public DebuggerVM Workspace
		{
			get => (DebuggerVM) GetValue(WorkspaceProperty);
			set => SetValue(WorkspaceProperty, value);
		}

		private ObservableCollection<WatchValue> previousValuesCollection;

		/// <summary>
		/// Moves the subscription from the previously bound collection to the new one and rebuilds
		/// the root's children from it. A null collection leaves the root empty with nothing
		/// subscribed.
		/// </summary>
		private void Bind(SharpTreeNode root, ObservableCollection<WatchValue> valuesCollection)
		{
			if (previousValuesCollection != null)
			{
				previousValuesCollection.CollectionChanged -= Autos_CollectionChanged;
			}
			
			root.Children.Clear();
			if (valuesCollection != null)
			{
				root.Children.AddRange(valuesCollection);
				valuesCollection.CollectionChanged += Autos_CollectionChanged;
			}
			
			previousValuesCollection = valuesCollection;
		}
		
		public AutosPane()
		{
			InitializeComponent();
			Loaded += AutosPane_Loaded;
		}

		private void AutosPane_Loaded(object sender, RoutedEventArgs e)
		{
			// Detached at once, so the root and the PropertyChanged subscription are set up only
			// on the first load.
			Loaded -= AutosPane_Loaded;

			var root = new SharpTreeNode();

			Bind(root, Workspace.Autos);

			Workspace.PropertyChanged += (s, e1) =>
			{
				if (e1.PropertyName == nameof(DebuggerVM.Autos))
				{
					Bind(root, Workspace.Autos);
				}
			};
			
			tree.Root = root;
		}

		private void Autos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (WatchValue v in e.NewItems)
				{
					tree.Root.Children.Add(v);
				}
			}

			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				foreach (WatchValue v in e.OldItems)
				{
					tree.Root.Children.Remove(v);
				}
			}
		}
	}
}
