// Stand-in for AvalonDock (not served here): shows its Layout as nested grids with splitters (panels) and tab controls
// (panes; hidden anchorables and empty tool panes are left out), rebuilt when the layout changes. ActiveContent is the
// content of the selected tab that was chosen last, and setting it selects that content's tab. There are no floating
// windows, so ShowCenteredAction is kept but never needed.
using System;
using System.Collections.Generic;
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

        private readonly Border host = new Border();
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
                Rebuild();
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => host;

        protected override System.Collections.IEnumerator LogicalChildren => new object[] { host }.GetEnumerator();

        private void Layout_Updated(object sender, EventArgs e) => Rebuild();

        private void Rebuild()
        {
            building = true;
            foreach (var tab in tabs)
                ((ContentControl)(tab.Content as LayoutDocumentControl) ?? tab).Content = null;
            tabs.Clear();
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
                tab.Content = content is LayoutDocument ? new LayoutDocumentControl { Model = content, Content = content.Content } : content.Content;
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
