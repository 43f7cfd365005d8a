/*
 * Root explorer node for a workbook, with one child node per project in the workbook's project
 * container. The constructor subscribes to the container's list-changed event, and each event
 * resyncs the children until StopUpdating unsubscribes. The node's only context command creates a
 * project. That command is refused while any project exists; otherwise it takes the name and
 * language from the new-project dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RalneRa.Model.Menu;
using RalneRa.Services;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem.Excel;
using RalneRa.ProjectSystem;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.Tools;
using RalneRa.Common.UI;
using RalneRa.UI.Panes.CodeExplorer.Commands;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
public class WorkbookRootNode : NodeVM
{
  public const string NAME = "Workbook";

  private readonly ProjectsSource projectsSource;
  private readonly WorkbookProjectsContainer moduleManager;
  private readonly Workspace2 workspace;
  private readonly WindowService windowService;
  private readonly IDialogService dialogService;
  private readonly ISyncRunner syncRunner;

  public override object Image => IsExpanded ? ResourcesHelperIDE.OpenWorkbookModuleFolderUri : ResourcesHelperIDE.ClosedWorkbookModuleFolderUri;

  public override bool IsExpanded
  {
    get => base.IsExpanded;
    set
    {
      base.IsExpanded = value;
      OnPropertyChanged(nameof(Image));
    }
  }

  public WorkbookRootNode(ProjectsSource projectsSource, WorkbookProjectsContainer moduleManager, Workspace2 workspace, WindowService windowService, IDialogService dialogService, ISyncRunner syncRunner) : base(NAME)
  {
    this.projectsSource = projectsSource;
    this.moduleManager = moduleManager;
    this.workspace = workspace;
    this.windowService = windowService;
    this.dialogService = dialogService;
    this.syncRunner = syncRunner;
    ContextCommands.Add(new NewModuleCommand(this, moduleManager, dialogService, windowService));
    // The container keeps this node reachable through the handler until StopUpdating removes it.
    this.moduleManager.ProjectsListChanged += ModuleManager_ModuleAdded;
    IsExpanded = true;
  }

  public void StopUpdating()
  {
    moduleManager.ProjectsListChanged -= ModuleManager_ModuleAdded;
  }

  private void ModuleManager_ModuleAdded(object sender, EventArgs e)
  {
    PopulateNodes(Nodes);
  }

  protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
  {
    // The delegates match a project to a child by reference equality with that child's Project,
    // add a new WorkbookProjectNode for a project, and remove a node. The cast in the matcher
    // expects every child to be a WorkbookProjectNode.
    moduleManager.Projects.SyncList(nodes,
      (m, n) => m == (n as WorkbookProjectNode).Project,
      (m, i) => nodes.Add(new WorkbookProjectNode(projectsSource, moduleManager, (WorkbookApplicationProject) m, workspace, dialogService, windowService, syncRunner)),
      n => nodes.Remove(n));
  }

  /// <summary>
  /// Exceptions thrown from DoExecute are shown as an error dialog by the base class.
  /// </summary>
  public class NewModuleCommand : ContextCommandWithErrorNotification
  {
    private readonly WorkbookRootNode node;
    private readonly WorkbookProjectsContainer moduleManager;
    private readonly IDialogService dialogService;
    private readonly WindowService windowService;

    public NewModuleCommand(WorkbookRootNode node, WorkbookProjectsContainer moduleManager, IDialogService dialogService, WindowService windowService) : base(dialogService)
    {
      this.node = node;
      this.moduleManager = moduleManager;
      this.dialogService = dialogService;
      this.windowService = windowService;
    }

    public override string Text => "Create project";
    public override object Image => ResourcesHelperIDE.NewModuleUri;

    public override bool CanExecute(object parameter)
    {
      return true;
    }

    protected override void DoExecute()
    {
      // Only one project per workbook is allowed. If any project exists, the command only shows an
      // info message and returns.
      if (moduleManager.Projects.Any())
      {
        dialogService.ShowInfo("Only one project per workbook is (currently) supported.", "Info");
        return;
      }

      // The suggested name is WorkbookApp- followed by the first 8 hex digits of a new GUID in "n"
      // format, which has no hyphens, for example WorkbookApp-3f2a9c1e. The callback creates the
      // project with the chosen name and language and expands the root node so the new project is
      // visible.
      windowService.NewProject("WorkbookApp-" + Guid.NewGuid().ToString("n").Substring(0, 8)).Do(n =>
      {
        moduleManager.CreateProject(n.ProjectName, n.ProjectLanguage);
        node.IsExpanded = true;
      });
    }
  }
}
}
