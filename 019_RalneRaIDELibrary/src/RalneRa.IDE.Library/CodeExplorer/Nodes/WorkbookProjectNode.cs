/*
 * Explorer node for a workbook application project, built on the general project node. It adds
 * export and import commands and a workbook data-context file command to the inherited menus. Its
 * folder icon follows its expanded state, and its display name is read from the workbook. Deleting
 * asks for confirmation, closes every code file and then removes the project through the
 * container.
 */
using System;
using System.Linq;
using RalneRa.ProjectSystem;
using NLog;
using RalneRa.Model.Menu;
using RalneRa.Services;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.Model;
using RalneRa.ProjectSystem.Excel;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;
using RalneRa.Apps.Contract;
using RalneRa.UI.Panes.CodeExplorer.Commands;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
  internal class WorkbookProjectNode: ProjectNode
  {
    private static ILogger logger = LogManager.GetLogger("ExtensionProjectNode");
    private readonly WorkbookProjectsContainer manager;
    private readonly WorkbookApplicationProject workbookProject;
    private readonly IDialogService dialogService;


    public override object Image => IsExpanded ? ResourcesHelperIDE.OpenModuleFolderUri : ResourcesHelperIDE.ClosedModuleFolderUri;

    public override bool IsExpanded
    {
      get => base.IsExpanded;
      set
      {
        base.IsExpanded = value;
        // Image is derived from IsExpanded, so this raises a change notification for Image as
        // well, keeping the bound icon in step.
        OnPropertyChanged(nameof(Image));
      }
    }

    public WorkbookProjectNode(ProjectsSource projectsSource, WorkbookProjectsContainer manager, WorkbookApplicationProject project, Workspace2 workspace, IDialogService dialogService, WindowService windowService, ISyncRunner syncRunner) : base(projectsSource, project, manager, workspace, dialogService, windowService, syncRunner)
    {
      IsExpanded = true;
  
      ContextCommands.Add(new SeparatorMenuItem());
      ContextCommands.Add(new ExportToFolderCommand(project, dialogService));
      ContextCommands.Add(new ImportToFolderCommand(project, dialogService));
      
      // Single throws unless the inherited Add menu holds exactly one AddDataContextCommand.
      AddCommand.SubmenuCommands.OfType<AddDataContextCommand>().Single().SubmenuCommands.Add(new AddWorkbookDataContextFileCommand(this, project, dialogService));

      this.manager = manager;
      this.workbookProject = project;
      this.dialogService = dialogService;
      OnNameUpdated(project.WorkbookAccessor.Eval(w => w.Name));
    }

    protected override bool AllowsDelete => true;

    public override void Delete()
    {
      if (dialogService.ShowDialogYN("Are you sure?", "Delete project"))
        try
        {
          // Code files are closed before the container deletes the project. A failure at either
          // step is only logged, so the user sees no error dialog.
          Project.GetCodeFiles().ForEach(cf => cf.Close());
          manager.Delete(Project);
        }
        catch (Exception ex)
        {
          logger.Error(ex, "Failed to delete project");
        }
    }
  }
}
