/*
 * Shows the data of one script execution in a Syncfusion grid, and lets the user jump to Excel
 * ranges named in cells. When the DataContext changes, the view reads the execution data and
 * summary from ResultsViewerVM, rebuilds the grid columns only when the column signature changes,
 * and rebinds the rows. Each grid column binds to a row by its position, so selecting cells can
 * map a grid column back to a row value. Double-clicking or pressing Space selects in Excel every
 * address found in the selected cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.ProjectSystem.Scripting.Common;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.UI.Panes.CodeEditor;
using Syncfusion.Licensing;
using Syncfusion.UI.Xaml.Grid;

namespace RalneRa.UI.Panes.ResultsGrid
{
  /// <summary>
  /// Bundle that the view reads from its DataContext: the execution results, the number format
  /// setting and the Excel accessor used when jumping to addresses.
  /// </summary>
  public class ResultsViewerVM
  {
    public ResultsViewerVM(ExecutionInfo2 executionInfo, GeneralSettings pluginSettings, IExcelAccessor excelAccessor)
    {
      this.ExecutionInfo = executionInfo;
      this.PluginSettings = pluginSettings;
      this.ExcelAccessor = excelAccessor;
    }

    public ExecutionInfo2 ExecutionInfo { get; }
    public GeneralSettings PluginSettings { get; }
    public IExcelAccessor ExcelAccessor { get; }
  }

  public partial class ResultsViewer : UserControl
  {
    /// <summary>
    /// Runs once, before the first ResultsViewer is constructed, so the license is registered
    /// before any grid is created.
    /// </summary>
    static ResultsViewer()
    {
      SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
    }


    /// <summary>
    /// Signature of the columns built last, including the number format; it is null until the first
    /// build.
    /// </summary>
    string currentColsHash;

    public ResultsViewer()
    {
      InitializeComponent();

      this.DataContextChanged += this.ResultsViewer_DataContextChanged;
    }

    private void ResultsViewer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var vm = this.DataContext as ResultsViewerVM;
      var results = vm?.ExecutionInfo?.Data;
      this.statusBar.Text = vm?.ExecutionInfo?.Summary;
      if (results == null)
      {
        this.datagrid.ItemsSource = null;
        return;
      }

      // we re-generate columns only if necessary, as it is a somewhat heavy operation

      if (results.Columns != null)
      {
        // Example: columns Amount (Number) and Paid (Boolean) with format N2 give "Amount[Number];
        // Paid[Boolean]N2". Changing only the format still forces a rebuild, because the format is
        // fixed into the column bindings.
        var colsHash = HashColumns(results.Columns) + vm.PluginSettings.NumberFormatting;

        if (currentColsHash != colsHash)
        {
          currentColsHash = colsHash;
          this.datagrid.Columns.Clear();

          var i = 0;
          foreach (var col in results.Columns)
          {
            var type = col.DataType;
            // Positional indexers "[0]", "[1]" and so on bind each column to the row value at the
            // same index as the result column.
            var bindingId = $"[{i++}]";
            GridColumn column = type == BaseDataType.Boolean
              ? new GridCheckBoxColumn()
              : new GridTextColumn();

            column.AllowGrouping = true;
            column.HeaderText = col.Name.Replace("_", "__");
            // OneTime bindings read each cell once, so later changes to a row object are not
            // shown.
            column.DisplayBinding = new Binding(bindingId) {Mode = BindingMode.OneTime};
            column.ValueBinding = new Binding(bindingId) {Mode = BindingMode.OneTime};
            column.UseBindingValue = true;


            this.datagrid.Columns.Add(column);

            // For a format of N2 this produces "{0:N2}". The format is applied to Number columns
            // only.
            if (type == BaseDataType.Number)
              column.DisplayBinding.StringFormat = "{0:" + vm.PluginSettings.NumberFormatting + "}";
          }
        }

        // ItemsSource is reassigned only when Columns is non-null. Otherwise the grid keeps its
        // previous rows.
        this.datagrid.ItemsSource = results;
      }
    }


    static string HashColumns(IEnumerable<ITabularColumn> columns) =>
      String.Join("; ", columns.Select(c => $"{c.Name}[{c.DataType}]"));

    
    private void datagrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      SelectRows();
    }


    private void datagrid_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Space)
        SelectRows();
    }

    /// <summary>
    /// The ranges from all selected cells are joined into one union, and that union is selected
    /// after each cell is added. The result is that several addresses end up selected together. A
    /// failure on one cell is swallowed, so the remaining cells are still processed and the union
    /// built so far is kept.
    /// </summary>
    private void SelectRows()
    {
      Range result = null;
      foreach (GridCellInfo cellInfo in datagrid.GetSelectedCells()) {
        try
        {
          // Grid column positions match row indexes because the columns were added in result order
          // with matching "[i]" bindings.
          var cellContents = (cellInfo.RowData as ITabularRow)[this.datagrid.Columns.IndexOf(cellInfo.Column)]?.ToString();

          if ((cellContents ?? "").IsAddress())
          {
            (this.DataContext as ResultsViewerVM).ExcelAccessor.Run(a =>
            {
              try
              {
                var range = a.ActiveWorkbook.GetRange(cellContents);
                if (result == null)
                  result = range;
                else
                  result = a.Union(result, range);
                if (result != null)
                {
                  result.Sheet().Activate();
                  result.Select();
                }
              }
              catch
              {
              }
            });
          }
        }
        catch { }
      }
    }



    /// <summary>
    /// Sorting is switched on only for generic value types whose first type argument implements
    /// IComparable. For example, int? becomes sortable, while string, which is not a value type, is
    /// left as it is.
    /// </summary>
    private void datagrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
    {
      if (!e.Column.CanUserSort)
      {
        // sort only value types and only for columns which clearly support IComparable
        var type = e.PropertyType;
        if (type.IsGenericType && type.IsValueType &&
            typeof(IComparable).IsAssignableFrom(type.GetGenericArguments()[0]))
          e.Column.CanUserSort = true;
      }
    }

    private void datagrid_rowHeaderDoubleClick(object sender, MouseButtonEventArgs e)
    {
      this.SelectRows();
    }

    /// <summary>
    /// With Shift held, the wheel scrolls horizontally instead; a notch forward, with Delta 120,
    /// moves the scrollbar 120 units to the left.
    /// </summary>
    private void datagrid_MouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (Keyboard.Modifiers == ModifierKeys.Shift)
      {
        this.datagrid.AutoScroller.HScrollBar.Value -= e.Delta;
      }
    }
  }
}
