// Stand-in for Syncfusion's WPF SfDataGrid (not served here), the members the merge dialog and the IDE's results grid call,
// over WPF's own DataGrid: cell selection, the current cell, scrolling, sorting through registered comparers, text columns
// whose cell template sees the bound value as Value, and check-box columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.ScrollAxis;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Grid")]

namespace Syncfusion.UI.Xaml.Grid
{
    public enum GridSelectionMode
    {
        None,
        Single,
        Extended
    }

    /// <summary>A cell position; row 0 is the header row and column 0 the row-header column.</summary>
    public struct RowColumnIndex
    {
        public RowColumnIndex(int rowIndex, int columnIndex)
        {
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }
        public int ColumnIndex { get; }
    }

    public class SfDataGrid : DataGrid
    {
        private GridSelectionMode selectionMode = GridSelectionMode.Extended;

        public SfDataGrid()
        {
            SelectionUnit = DataGridSelectionUnit.Cell;
            Sorting += OnSorting;
        }

        public new event EventHandler SelectionChanged;

        public Collection<SortComparer> SortComparers { get; } = new Collection<SortComparer>();

        public RecordsView View => new RecordsView(Items.Cast<object>().Select(i => new GridRecord(i)).ToList());

        public AutoScroller AutoScroller => new AutoScroller(this);

        public new int SelectedIndex => CurrentCell.Item == null ? -1 : Items.IndexOf(CurrentCell.Item);

        public new GridSelectionMode SelectionMode
        {
            get => selectionMode;
            set
            {
                selectionMode = value;
                if (value == GridSelectionMode.None)
                    UnselectAllCells();
                else
                    base.SelectionMode = value == GridSelectionMode.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            }
        }

        public IList<GridCellInfo> GetSelectedCells() => SelectedCells.Select(c => new GridCellInfo((GridColumn)c.Column, c.Item)).ToList();

        public void MoveCurrentCell(RowColumnIndex index)
        {
            var cell = new DataGridCellInfo(Items[index.RowIndex - 1], Columns[index.ColumnIndex - 1]);
            SelectedCells.Clear();
            CurrentCell = cell;
            SelectedCells.Add(cell);
        }

        public void ScrollInView(RowColumnIndex index) => ScrollIntoView(Items[index.RowIndex - 1], Columns[index.ColumnIndex - 1]);

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            var sortComparer = SortComparers.FirstOrDefault(c => c.PropertyName == e.Column.SortMemberPath);
            if (sortComparer == null || !(CollectionViewSource.GetDefaultView(ItemsSource) is ListCollectionView view))
                return;
            var direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            Columns.Where(c => c != e.Column).ToList().ForEach(c => c.SortDirection = null);
            e.Column.SortDirection = direction;
            view.CustomSort = new DirectedComparer(sortComparer.Comparer, direction);
            e.Handled = true;
        }

        internal ScrollViewer FindScrollViewer() => FindScrollViewer(this);

        private static ScrollViewer FindScrollViewer(DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as ScrollViewer ?? FindScrollViewer(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        private class DirectedComparer : IComparer
        {
            private readonly IComparer<object> comparer;
            private readonly ListSortDirection direction;

            public DirectedComparer(IComparer<object> comparer, ListSortDirection direction)
            {
                this.comparer = comparer;
                this.direction = direction;
            }

            public int Compare(object x, object y) => direction == ListSortDirection.Ascending ? comparer.Compare(x, y) : comparer.Compare(y, x);
        }
    }

    /// <summary>A column showing the value that ValueBinding (with UseBindingValue) or MappingName picks from the row.</summary>
    public class GridColumn : DataGridTemplateColumn
    {
        public string MappingName
        {
            get => SortMemberPath;
            set
            {
                SortMemberPath = value;
                Header = value;
            }
        }

        public BindingBase ValueBinding { get; set; }
        public BindingBase DisplayBinding { get; set; }
        public bool UseBindingValue { get; set; }
        public bool SetCellBoundValue { get; set; }
        public bool ShowToolTip { get; set; }

        public bool AllowSorting
        {
            get => CanUserSort;
            set => CanUserSort = value;
        }

        public bool AllowGrouping { get; set; }

        public string HeaderText
        {
            get => Header as string;
            set => Header = value;
        }

        protected string ValuePath => UseBindingValue ? ((Binding)ValueBinding).Path.Path : MappingName;

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var path = ValuePath;
            if (CellTemplate == null)
            {
                var text = new TextBlock();
                text.SetBinding(TextBlock.TextProperty, DisplayBinding ?? new Binding(path));
                return text;
            }
            var presenter = new ContentPresenter { ContentTemplate = CellTemplate };
            presenter.SetBinding(ContentPresenter.ContentProperty, SetCellBoundValue ? new Binding(path) { Converter = new CellValueConverter() } : new Binding());
            return presenter;
        }

        public class CellValue
        {
            public CellValue(object value)
            {
                Value = value;
            }

            public object Value { get; }
        }

        private class CellValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => new CellValue(value);

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => ((CellValue)value).Value;
        }
    }

    public class GridTextColumn : GridColumn
    {
    }

    /// <summary>A read-only check box per row for a boolean value.</summary>
    public class GridCheckBoxColumn : GridColumn
    {
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var checkBox = new CheckBox { IsEnabled = false, HorizontalAlignment = HorizontalAlignment.Center };
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(ValuePath) { Mode = BindingMode.OneWay });
            return checkBox;
        }
    }

    public class GridCellInfo
    {
        public GridCellInfo(GridColumn column, object rowData)
        {
            Column = column;
            RowData = rowData;
        }

        public GridColumn Column { get; }
        public object RowData { get; }
    }

    public class RecordsView
    {
        public RecordsView(IReadOnlyList<GridRecord> records)
        {
            Records = records;
        }

        public IReadOnlyList<GridRecord> Records { get; }
    }

    public class GridRecord
    {
        public GridRecord(object data)
        {
            Data = data;
        }

        public object Data { get; }
    }

    /// <summary>Gets the keys before the grid: the base leaves every key to the grid.</summary>
    public class GridSelectionController
    {
        public GridSelectionController(SfDataGrid datagrid)
        {
            datagrid.PreviewKeyDown += (s, e) => ProcessKeyDown(e);
        }

        protected virtual void ProcessKeyDown(KeyEventArgs args)
        {
        }
    }
}

namespace Syncfusion.UI.Xaml.Grid.Helpers
{
    // The merge viewer imports this namespace and calls nothing of it.
    internal static class Anchor
    {
    }
}

namespace Syncfusion.UI.Xaml.ScrollAxis
{
    public class AutoScroller
    {
        public AutoScroller(Grid.SfDataGrid grid)
        {
            HScrollBar = new ScrollInfo(grid);
        }

        public ScrollInfo HScrollBar { get; }
    }

    /// <summary>The horizontal offset of the grid's scroll viewer.</summary>
    public class ScrollInfo
    {
        private readonly Grid.SfDataGrid grid;

        public ScrollInfo(Grid.SfDataGrid grid)
        {
            this.grid = grid;
        }

        public double Value
        {
            get => grid.FindScrollViewer()?.HorizontalOffset ?? 0;
            set => grid.FindScrollViewer()?.ScrollToHorizontalOffset(value);
        }
    }
}

namespace Syncfusion.Data
{
    /// <summary>Sorts the grid's column named PropertyName with Comparer, which gets the rows.</summary>
    public class SortComparer
    {
        public IComparer<object> Comparer { get; set; }
        public string PropertyName { get; set; }
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        private static string licenseKey;

        public static void RegisterLicense(string licenseKey) => SyncfusionLicenseProvider.licenseKey = licenseKey;
    }
}
