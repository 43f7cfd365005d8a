/*
 * Context command that imports a workbook project from a folder the user picks, then confirms the
 * import with an info dialog naming that folder.
 */
using System;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem.Excel;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
  internal class ImportToFolderCommand : ContextCommand
  {
    private readonly WorkbookApplicationProject project;
    private readonly IDialogService dialogService;

    public ImportToFolderCommand(WorkbookApplicationProject project, IDialogService dialogService)
    {
      this.project = project;
      this.dialogService = dialogService;
    }

      public override string Text => "Import project from folder";
      public override object Image => ResourcesHelperIDE.ImportProjectFromFolderUri;

      public override void Execute(object parameter)
    {
      var selectedPath = dialogService.DisplayOpenFolderDialog();
      // A null or empty path skips the import. This class derives from ContextCommand directly, so
      // exceptions from ImportFromFolder are not turned into dialogs here.
      if ( !String.IsNullOrEmpty(selectedPath) )
      {
        project.ImportFromFolder(selectedPath);
        dialogService.ShowInfo("Workbook project succesfully imported from local folder:" + Environment.NewLine + selectedPath, "Import complete");
      }
    }
  }
}
