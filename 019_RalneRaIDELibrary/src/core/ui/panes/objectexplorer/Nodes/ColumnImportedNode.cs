/*
 * Column node for a table that lives in an Excel workbook, driven through the Excel accessor. Its
 * icon and its rename, select and delete actions depend on the column's hidden flag, so hidden
 * columns can be none of these. Each action looks up the table by the parent node's Name and works
 * on the column that has this node's Name.
 */
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Resources;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.Tools.NodeCommands;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
  internal class ColumnImportedNode : ColumnNode
  {
    private readonly IDialogService dialogService;
    private readonly IExcelAccessor excelAccessor;

    public override object Image => ((ColumnInfo) this.Item).IsHidden
        ? ResourcesHelperIDE.HiddenColumnsUri
        : ResourcesHelperIDE.DisplayedColumnsUri;

    public ColumnImportedNode(ColumnInfo column, IDialogService dialogService, IExcelAccessor excelAccessor) : base(
      column)
    {
      this.dialogService = dialogService;
      this.excelAccessor = excelAccessor;
      this.ContextCommands.Add(new DeleteCommand(this));
      this.ContextCommands.Add(new GoToCommand(this));
    }

    public override bool CanRename() => CanSelect();

    /// <summary>
    /// Renaming goes ahead only when no column in the table already has the new name; otherwise an
    /// ArgumentException is thrown and the table is left as it was.
    /// </summary>
    protected override void DoRename(string oldName, string newName)
    {
      excelAccessor.Run(a =>
      {
        var listObject = a.GetTable(this.Parent.Name);

        if (listObject.ListColumns.OfType<Microsoft.Office.Interop.Excel.ListColumn>().All(lc => lc.Name != newName))
          listObject.ListColumns[oldName].Name = newName;
        else
          throw new System.ArgumentException($"A column with name '{newName}' already exists in table {this.Parent.Name}!");
    
      });
    }

    public override bool CanSelect() => !((ColumnInfo) this.Item).IsHidden;

    /// <summary>
    /// The sheet holding the table is activated before the column range is selected, because Excel
    /// only selects ranges on the active sheet.
    /// </summary>
    public override void Select()
    {
      excelAccessor.Run(a =>
      {
        var listObject = a.GetTable(this.Parent.Name);
        var colRange = listObject.ListColumns[this.Name];
        listObject.Sheet().Activate();
        colRange.Range.Select();
      });
    }

    public override bool CanDelete() => CanSelect();

    /// <summary>
    /// Nothing is deleted unless the user answers yes to the confirmation; the Excel column and its
    /// data are then removed together.
    /// </summary>
    public override void Delete()
    {
      if (this.dialogService.ShowDialogYN("Are you sure you want to delete this table column and its contents?", "Confirm delete"))
      {
        excelAccessor.Run(a => a.GetTable(this.Parent.Name).ListColumns[this.Name].Delete());
      }
    }
  }
}
