/*
 * Code-behind for a merge dialog that shows a MergeData's rows in a Syncfusion grid, with one text
 * column per base-table column bound by index into each row's Cells. The view model drives the
 * dialog through three callbacks given at construction: one to finish with the merged tabular, one
 * to move the grid's current cell, and one to fetch the MergeRow at a record index. Grid selection
 * changes flow back into the view model's current row, current column and selected cells. The view
 * model's state is tracked on creation and persisted on close, and the minimize button is removed
 * once the native window exists.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using TextBox = System.Windows.Controls.TextBox;

namespace RalneRa.Connectors.UI.Diff
{
    /// <summary>
    /// Interaction logic for DiffDialog.xaml
    /// </summary>
    public partial class DiffDialog
    {
        private DiffDialogVM vm;

        /// <summary>
        /// Resulting merged tabular data.
        /// Will only be set if the dialog is closed and result is positive (wasn't cancelled).
        /// </summary>
        public RalneRa.Data.ITabular Result { get; private set; }

        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000; //maximize button
        private const int WS_MINIMIZEBOX = 0x20000; //minimize button

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public DiffDialog(MergeData merge, Jot.Tracker tracker)
        {
            InitializeComponent();
            // BindColumns uses datagrid, which exists only after InitializeComponent.
            BindColumns(merge);

            vm = new DiffDialogVM(merge, t =>
            {
                // This accept path is the only place Result is set, before DialogResult and Close,
                // so after a cancel it stays null.
                Result = merge.GetTabular();
                DialogResult = true;
                Close();
            },
                (i, j) =>
                {
                    // Indexes are shifted by one on both axes, so navigator cell (0,0) becomes
                    // RowColumnIndex (1,1).
                    RowColumnIndex index = new RowColumnIndex(i + 1, j + 1);
                    datagrid.MoveCurrentCell(index);
                    datagrid.ScrollInView(index);
                    datagrid.Focus();
                }, i => ((MergeRow)datagrid.View.Records[i].Data));

            // Registers the view model with the Jot tracker; Persist on Closed writes its tracked
            // values back.
            tracker.Track(vm);

            Closed += (s, e) =>
            {
                tracker.Persist(vm);
            };

            DataContext = vm;

            datagrid.SelectionChanged += (s, e_) =>
            {
                vm.CurrentCellRow = datagrid.SelectedIndex;
                // With no current column, the column index is -1.
                vm.CurrentCellCol = datagrid.CurrentColumn == null ? -1 : datagrid.Columns.IndexOf(datagrid.CurrentColumn);
                UpdateSelectedCells();
            };

            SourceInitialized += Window_SourceInitialized;
        }

        private void BindColumns(MergeData merge)
        {
            datagrid.Columns.Clear();

            int i = 0;
            foreach (var col in merge.BaseTabular.Columns)
            {
                // The comparer lambda runs later, during sorting, so it needs a per-iteration
                // copy; the Binding paths already embed the value of i when they are built.
                int idx = i;
                var gridCol = new GridTextColumn
                {
                    MappingName = merge.BaseTabular.Columns[i].Name,
                    ValueBinding = new Binding($"Cells[{i}]"),
                    DisplayBinding = new Binding($"Cells[{i}]"),
                    UseBindingValue = true,
                    SetCellBoundValue = true,
                    CellTemplate = (DataTemplate)Resources["ct"],
                    ShowToolTip = false,
                    AllowSorting = true
                };

                // Sorting by a column compares each row's selected merge option value in that
                // column, or null when none is selected. The comparer is keyed by the column's
                // mapping name.
                datagrid.SortComparers.Add(new SortComparer()
                {
                    Comparer = new MergeColumnComparer(mr => mr.Cells.ElementAt(idx).SelectedMergeOption?.Value),
                    PropertyName = gridCol.MappingName
                });

                datagrid.Columns.Add(gridCol);

                i++;
            }
        }

        private void datagrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Shift plus wheel scrolls horizontally: a forward notch with Delta 120 moves the
                // scrollbar 120 units left. Marking the event handled stops the grid's own
                // vertical scroll.
                datagrid.AutoScroller.HScrollBar.Value = datagrid.AutoScroller.HScrollBar.Value - e.Delta;
                e.Handled = true;
            }
        }

        private void ComboBox_PreviewMouseDown(object sender, System.EventArgs e)
        {
            // Cycles SelectionMode through None and back to its previous value before the combo
            // box gets the click, so the mode ends unchanged.
            GridSelectionMode previous = datagrid.SelectionMode;
            datagrid.SelectionMode = GridSelectionMode.None;
            datagrid.SelectionMode = previous;
        }

        private void datagrid_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F && Keyboard.Modifiers == ModifierKeys.Control)
            {
                txtSearch.Focus();
                // Selecting the existing text lets new typing replace the previous search.
                txtSearch.SelectAll();
            }
        }

        private void UpdateSelectedCells()
        {
            var cells = datagrid.GetSelectedCells();

            // Select is lazy, so the lookup of each cell by column name into its MergeRow's Cells
            // runs whenever the view model enumerates SelectedCells, not here.
            vm.SelectedCells = cells.Select(cell =>
            {
                int colNum = vm.MergeData.BaseTabular.Columns.GetColumnNumber(cell.Column.MappingName);
                return (cell.RowData as MergeRow).Cells.ElementAt(colNum);
            });
        }

        private void datagrid_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {   
            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true; // enter doesn't do anything here and causes a pop sound
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            var window = (System.Windows.Window)sender;
            var hwnd = new WindowInteropHelper(window).Handle;
            // SourceInitialized is the first point where the HWND exists. Masking out
            // WS_MINIMIZEBOX removes the minimize button and leaves every other style bit as it
            // was.
            var value = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, value & ~WS_MINIMIZEBOX);
        }
    }
}
