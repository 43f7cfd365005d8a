using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using AvalonDock.Controls;
using AvalonDock.Layout;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library.Tools;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using System.Windows.Input;
using System.Windows.Interop;

namespace RalneRa.UI.Main
{
	/// <summary>
	/// Acts as AvalonDock's layout update strategy. The dock manager inserts anchorables and
	/// documents itself, but before each document is inserted this class wires the LayoutDocument
	/// to its TxtFileItem. The tab title, icon and tooltip then follow the item, and a focus
	/// handler keeps a per-document focus flag up to date. Closing a tab with unsaved changes asks
	/// through DialogService whether to save, discard or cancel. DialogService is a dependency
	/// property, so it can be set by binding.
	/// </summary>
	public class TQLayoutInitializer : Freezable, ILayoutUpdateStrategy
	{
		public IDialogService DialogService
		{
			get { return (IDialogService)GetValue(DialogServiceProperty); }
			set { SetValue(DialogServiceProperty, value); }
		}

		public static readonly DependencyProperty DialogServiceProperty = DependencyProperty.Register(
			  "DialogService", typeof(IDialogService), typeof(TQLayoutInitializer));

		#region ILayoutUpdateStrategy Members
		/// <summary>
		/// Returning false from both Before hooks lets AvalonDock perform the insertion itself.
		/// </summary>
		public bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer)
		{
			return false;
		}

		public void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown)
		{
		}

		/// <summary>
		/// Precondition: the content is a TxtFileItem, since document is dereferenced below with no
		/// null check.
		/// </summary>
		public bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer)
		{
			//Bind and assign title
			TxtFileItem document = anchorableToShow.Content as TxtFileItem;
			// The title is recomputed whenever Name, Extension or HasChanges changes. For example,
			// Name "query" and Extension "sql" with changes gives "query.sql *".
			MultiBinding titleBinding = new MultiBinding();
			titleBinding.Bindings.Add(new Binding("Name") { Source = document });
			titleBinding.Bindings.Add(new Binding("Extension") { Source = document });
			titleBinding.Bindings.Add(new Binding("HasChanges") { Source = document });
			titleBinding.Converter = new DocumentTitleConverter();
			titleBinding.Mode = BindingMode.OneWay;
			BindingOperations.SetBinding(anchorableToShow, LayoutContent.TitleProperty, titleBinding);
			BitmapImage image = new BitmapImage();
			image.BeginInit();
			image.UriSource = document.GetLogoUri();
			image.EndInit();
			anchorableToShow.IconSource = image;

			// Keeps FocusBehaviors.HasDispatcherFrameProperty current for this document as window
			// focus moves. It acts only while the document is floating or the flag is already set.
			EventHandler<FocusChangedArgs> focusEventHandler = (s, e) =>
			{
				if (!anchorableToShow.IsFloating &&
					 !(bool)anchorableToShow.GetValue(FocusBehaviors.HasDispatcherFrameProperty))
				{
					return;
				}

				if (Keyboard.FocusedElement is Visual visual)
				{
					// Figure out if the focused element is in the content we want to show
					var documentControl = visual.FindNearestAncestor<LayoutDocumentControl>();
					// Focus inside another document's control leaves this document's flag
					// unchanged.
					if (documentControl?.Model != anchorableToShow)
					{
						return;
					}

					// For a docked document this handler can only clear the flag, never set it.
					if (!anchorableToShow.IsFloating)
					{
						anchorableToShow.SetValue(FocusBehaviors.HasDispatcherFrameProperty, false);
						return;
					}

					// Add special handling for floating windows:
					// We only want to set the flag if the Window is the owner of the content
					var hwndSource = (HwndSource)PresentationSource.FromVisual(documentControl);
					var eventHwndSource = e.Hwnd;
					// The flag is set only when the focus event's window handle equals the HWND
					// that hosts this document's control.
					var eventHandleIsCurrentControlHandle = hwndSource.Handle == eventHwndSource;

					anchorableToShow.SetValue(FocusBehaviors.HasDispatcherFrameProperty, eventHandleIsCurrentControlHandle);
				}
				else
				{
					// A focused element that is not a Visual, or no focused element at all, clears
					// the flag.
					anchorableToShow.SetValue(FocusBehaviors.HasDispatcherFrameProperty, false);
				}
			};

			// FocusChanged is a static event. The handler is removed only in Closing, when the
			// close goes ahead.
			WindowFocusHelper.FocusChanged += focusEventHandler;

			anchorableToShow.ToolTip = document.Path;
			// The tooltip is refreshed whenever the document's Path changes.
			document.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(document.Path))
				{
					anchorableToShow.ToolTip = document.Path;
				}
			};
			// Yes saves the document, No discards the edits through ResetContentsChanges, and
			// Cancel (a null result) stops the close and leaves every handler attached.
			anchorableToShow.Closing += (s, e) =>
			{
				if (document.HasChanges)
				{
					var res = DialogService.ShowDialogYNC($"Document '{document.Path}' has unsaved changes. Do you want to save changes to this document?", "Save changes?");
					if (!res.HasValue)
					{
						e.Cancel = true;
						return;
					}
					else
					{
						if (res.Value)
						{
							document.Save();
						}
						else
						{
							document.ResetContentsChanges();
						}
					}
				}
				// This cleanup runs only when the close is not cancelled.
				WindowFocusHelper.FocusChanged -= focusEventHandler;
				document.Close();
			};

			return false;
		}

		public void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown)
		{
		}
		#endregion

		/// <summary>
		/// Returns this same instance rather than a new one, so a clone of this Freezable resolves
		/// to the same object.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return this;
		}

		/// <summary>
		/// Builds the tab title. Values must arrive in the order Name, Extension, HasChanges,
		/// matching the order the bindings are added in BeforeInsertDocument.
		/// </summary>
		public class DocumentTitleConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				var name = (string)values[0];
				var extension = (string)values[1];
				var hasChanges = (bool)values[2];
				return name + "." + extension + (hasChanges ? " *" : "");
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotImplementedException();
			}
		}
	}
}
