// Stand-in for AvalonDock (not served here): shows its Layout as nested grids with splitters (panels) and tab controls
// (panes; hidden anchorables and empty tool panes are left out), rebuilt when the layout changes. ActiveContent is the
// content of the selected tab that was chosen last, and setting it selects that content's tab. There are no floating
// windows, so ShowCenteredAction is kept but never needed. The items of DocumentsSource are shown as documents (placed by
// LayoutUpdateStrategy, else in the first document pane), each in one document control for its lifetime, through LayoutItemTemplate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using AvalonDock.Controls;
using AvalonDock.Layout;

namespace AvalonDock
{
    public class DockingManager : Control
    {
        public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(nameof(ActiveContent), typeof(object), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DockingManager)d).SelectActiveContent()));

        public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register(nameof(DocumentsSource), typeof(IEnumerable), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, (d, e) => ((DockingManager)d).OnDocumentsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        public static readonly DependencyProperty LayoutItemTemplateProperty = DependencyProperty.Register(nameof(LayoutItemTemplate), typeof(DataTemplate), typeof(DockingManager));

        public static readonly DependencyProperty LayoutUpdateStrategyProperty = DependencyProperty.Register(nameof(LayoutUpdateStrategy), typeof(ILayoutUpdateStrategy), typeof(DockingManager));

        private readonly Border host = new Border();
        private readonly Dictionary<LayoutContent, LayoutDocumentControl> documentControls = new Dictionary<LayoutContent, LayoutDocumentControl>();
        private readonly List<TabItem> tabs = new List<TabItem>();
        private LayoutRoot layout;
        private bool building;

        public DockingManager()
        {
            AddLogicalChild(host);
            AddVisualChild(host);
        }

        public Action<Window> ShowCenteredAction { get; set; }

        public object ActiveContent
        {
            get => GetValue(ActiveContentProperty);
            set => SetValue(ActiveContentProperty, value);
        }

        public IEnumerable DocumentsSource
        {
            get => (IEnumerable)GetValue(DocumentsSourceProperty);
            set => SetValue(DocumentsSourceProperty, value);
        }

        public DataTemplate LayoutItemTemplate
        {
            get => (DataTemplate)GetValue(LayoutItemTemplateProperty);
            set => SetValue(LayoutItemTemplateProperty, value);
        }

        public ILayoutUpdateStrategy LayoutUpdateStrategy
        {
            get => (ILayoutUpdateStrategy)GetValue(LayoutUpdateStrategyProperty);
            set => SetValue(LayoutUpdateStrategyProperty, value);
        }

        public LayoutRoot Layout
        {
            get => layout;
            set
            {
                if (layout != null)
                    layout.Updated -= Layout_Updated;
                layout = value;
                if (layout != null)
                    layout.Updated += Layout_Updated;
                AddDocuments(DocumentsSource);
                Rebuild();
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => host;

        protected override System.Collections.IEnumerator LogicalChildren => new object[] { host }.GetEnumerator();

        private void Layout_Updated(object sender, EventArgs e) => Rebuild();

        private void OnDocumentsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= DocumentsSource_CollectionChanged;
            if (newSource is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += DocumentsSource_CollectionChanged;
            foreach (var item in oldSource ?? new object[0])
                RemoveDocument(item);
            AddDocuments(newSource);
        }

        private void DocumentsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems ?? new object[0])
                RemoveDocument(item);
            AddDocuments(e.NewItems);
        }

        private LayoutDocument FindDocument(object item) => layout?.Descendents().OfType<LayoutDocument>().FirstOrDefault(d => d.Content == item);

        private void AddDocuments(IEnumerable items)
        {
            var pane = layout?.Descendents().OfType<LayoutDocumentPane>().FirstOrDefault();
            foreach (var item in pane == null ? new object[0] : items ?? new object[0])
            {
                if (FindDocument(item) != null)
                    continue;
                var document = new LayoutDocument { Content = item };
                if (LayoutUpdateStrategy?.BeforeInsertDocument(layout, document, pane) != true)
                    pane.Children.Add(document);
                LayoutUpdateStrategy?.AfterInsertDocument(layout, document);
            }
        }

        private void RemoveDocument(object item)
        {
            var document = FindDocument(item);
            (document?.Parent as LayoutDocumentPane)?.Children.Remove(document);
        }

        private void Rebuild()
        {
            building = true;
            foreach (var tab in tabs)
                tab.Content = null;
            tabs.Clear();
            foreach (var closed in documentControls.Keys.Where(d => d.Parent == null).ToList())
                documentControls.Remove(closed);
            host.Child = layout?.RootPanel == null ? null : Build(layout.RootPanel);
            building = false;
            SelectActiveContent();
        }

        private UIElement Build(LayoutElement element)
        {
            switch (element)
            {
                case LayoutPanel panel:
                    return BuildGroup(panel.Children, panel.Orientation);
                case LayoutDocumentPaneGroup group:
                    return BuildGroup(group.Children, Orientation.Horizontal);
                case LayoutAnchorablePane pane:
                    return BuildPane(pane.Children.Where(a => a.IsVisible), Dock.Bottom);
                default:
                    return BuildPane(((LayoutDocumentPane)element).Children, Dock.Top);
            }
        }

        private static bool IsShown(LayoutElement element) =>
            element is LayoutAnchorablePane pane ? pane.Children.Any(a => a.IsVisible)
            : element is ILayoutContainer container && !(element is LayoutDocumentPane) ? container.Children.OfType<LayoutElement>().Any(IsShown)
            : true;

        private UIElement BuildGroup(IEnumerable<LayoutElement> children, Orientation orientation)
        {
            var grid = new Grid();
            bool horizontal = orientation == Orientation.Horizontal;
            foreach (var child in children.Where(IsShown))
            {
                if (grid.Children.Count > 0)
                    AddToGrid(grid, horizontal, GridLength.Auto, new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Width = horizontal ? 4 : double.NaN,
                        Height = horizontal ? double.NaN : 4
                    });
                var size = child is LayoutAnchorablePane pane ? (horizontal ? pane.DockWidth : pane.DockHeight) : new GridLength(1, GridUnitType.Star);
                AddToGrid(grid, horizontal, size, Build(child));
            }
            return grid;
        }

        private static void AddToGrid(Grid grid, bool horizontal, GridLength size, UIElement element)
        {
            if (horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                Grid.SetColumn(element, grid.ColumnDefinitions.Count - 1);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = size });
                Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            }
            grid.Children.Add(element);
        }

        private UIElement BuildPane(IEnumerable<LayoutContent> contents, Dock tabPlacement)
        {
            var tabControl = new TabControl { TabStripPlacement = tabPlacement };
            foreach (var content in contents)
            {
                var tab = new TabItem { Header = BuildHeader(content), ToolTip = content.ToolTip, Tag = content };
                tab.Content = content is LayoutDocument ? DocumentControl(content) : content.Content;
                tabs.Add(tab);
                tabControl.Items.Add(tab);
            }
            tabControl.SelectedIndex = tabControl.Items.Count > 0 ? 0 : -1;
            tabControl.SelectionChanged += (s, e) =>
            {
                if (!building && e.OriginalSource == tabControl && tabControl.SelectedItem is TabItem tab)
                    ActiveContent = ((LayoutContent)tab.Tag).Content;
            };
            return tabControl;
        }

        private LayoutDocumentControl DocumentControl(LayoutContent document)
        {
            if (!documentControls.TryGetValue(document, out var control))
                documentControls[document] = control = new LayoutDocumentControl { Model = document, Content = document.Content, ContentTemplate = LayoutItemTemplate };
            return control;
        }

        private static object BuildHeader(LayoutContent content)
        {
            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(LayoutContent.Title)) { Source = content });
            if (!(content is LayoutDocument))
                return title;
            var close = new Button { Content = "\u00D7", Margin = new Thickness(4, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0), BorderThickness = new Thickness(0), Background = Brushes.Transparent };
            close.Click += (s, e) => content.Close();
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            if (content.IconSource != null)
                header.Children.Add(new Image { Source = content.IconSource, Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) });
            header.Children.Add(title);
            header.Children.Add(close);
            return header;
        }

        private void SelectActiveContent()
        {
            if (building)
                return;
            var tab = tabs.FirstOrDefault(t => ((LayoutContent)t.Tag).Content == ActiveContent && ActiveContent != null);
            if (tab != null)
                tab.IsSelected = true;
        }
    }
}
