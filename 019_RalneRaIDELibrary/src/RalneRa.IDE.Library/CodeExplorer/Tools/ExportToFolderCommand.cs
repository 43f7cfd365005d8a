/*
 * Context command that exports a workbook project into a folder the user picks, then confirms the
 * export with an info dialog naming that folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem.Excel;
using Thingie.WPF.Controls.ObjectExplorer;
using System;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
  internal class ExportToFolderCommand : ContextCommand
  {
    private readonly WorkbookApplicationProject project;
    private readonly IDialogService dialogService;

    public ExportToFolderCommand(WorkbookApplicationProject project, IDialogService dialogService)
    {
      this.project = project;
      this.dialogService = dialogService;
    }

      public override string Text => "Export project to folder";
      public override object Image => ResourcesHelperIDE.ExportProjectToFolderUri;

      public override void Execute(object parameter)
    {
      var selectedPath = dialogService.DisplayOpenFolderDialog();
      // A null or empty path skips the export. This class derives from ContextCommand directly, so
      // exceptions from ExportToFolder are not turned into dialogs here.
      if ( !String.IsNullOrEmpty(selectedPath) )
      {
        project.ExportToFolder(selectedPath);
        dialogService.ShowInfo("Workbook project succesfully exported to local folder:" + Environment.NewLine + selectedPath, "Export complete");
      }
    }
  }
}
