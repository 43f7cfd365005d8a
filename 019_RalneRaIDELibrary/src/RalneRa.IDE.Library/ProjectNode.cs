/*
 * A code-explorer tree node for one project. It builds the project's right-click menu in its
 * constructor and ties its bold display to which project the projects source has selected. The
 * nested command classes each keep a reference to the node and reach its project directly. Some
 * open windows or dialogs; others await async project operations and report failures through the
 * dialog service. Commands whose availability depends on project state subscribe to the project's
 * StateChanged event and re-raise CanExecuteChanged, so their menu items enable and disable as the
 * state moves. Renaming is handed to the projects container.
 */
using System;
using RalneRa.UI.Panes.CodeExplorer;
using RalneRa.UI.Panes.CodeExplorer.Commands;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.ProjectSystem;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;
using RalneRa.Apps.Contract;
using RalneRa.Model.Menu;
using RalneRa.Services;
using RalneRa.Model;
using System.Linq;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
public abstract class ProjectNode : CodeFolderNode
{
  private readonly ProjectsSource projectsSource;
  private readonly ProjectWithScripting project;
  private readonly ProjectsContainer container;
  public override bool IsScopeRoot => true;

  public ProjectNode(ProjectsSource projectsSource, ProjectWithScripting project, ProjectsContainer container,
    Workspace2 workspace, IDialogService dialogService, WindowService windowService, ISyncRunner syncRunner) : base(project, project.Name, "", workspace, dialogService, windowService, syncRunner)
  {
    this.projectsSource = projectsSource;
    this.project = project;
    this.container = container;
    // These items are appended after whatever context commands the base folder node has already
    // added. The separators split them into a selection group and a build and package group.
    ContextCommands.Add(new SeparatorMenuItem());
    ContextCommands.Add(new SetAsActiveCommand(this, projectsSource));
    ContextCommands.Add(new SeparatorMenuItem());
    ContextCommands.Add(new BuildCommand(this, dialogService));
    ContextCommands.Add(new PublishCommand(this, windowService));
    ContextCommands.Add(new ManagePackagesCommand(this, windowService));
    ContextCommands.Add(new RestorePackagesCommand(this, dialogService));
    // Inserting at index 1 requires the base AddCommand submenu to already hold at least one item;
    // otherwise Insert throws.
    AddCommand.SubmenuCommands.Insert(1, new AddApplicationFileCommand(this, project, dialogService));
    
    // First() throws if the submenu has no separator. The index is found after the insert at
    // position 1, so it already accounts for that shift.
    var separator = AddCommand.SubmenuCommands.OfType<SeparatorMenuItem>().First();
    var sepIndex = AddCommand.SubmenuCommands.IndexOf(separator);
    // Each insert uses the same index and pushes earlier ones down, so the final order is
    // reversed. With the separator at 3, the result is new separator at 3, content file at 4,
    // library at 5 and the original separator at 6.
    AddCommand.SubmenuCommands.Insert(sepIndex, new AddLibraryCommand(this, dialogService));
    AddCommand.SubmenuCommands.Insert(sepIndex, new AddContentFileCommand(this, dialogService));
    AddCommand.SubmenuCommands.Insert(sepIndex, new SeparatorMenuItem());
    
    // IsBold is computed from the source's current selection, so it must be re-announced whenever
    // the selection changes.
    projectsSource.SelectedProjectChanged += ProjectsSource_SelectedProjectChanged;
  }

  private void ProjectsSource_SelectedProjectChanged(object sender, EventArgs e)
  {
    OnPropertyChanged(nameof(IsBold));
  }

  /// <summary>
  /// Adds a dll reference either as a copy kept in the project or as a direct path in the project
  /// configuration.
  /// </summary>
  private class AddLibraryCommand : ContextCommand
  {
    private readonly ProjectNode node;
    private readonly IDialogService dialogService;

    public AddLibraryCommand(ProjectNode node, IDialogService dialogService)
    {
      this.node = node;
      this.dialogService = dialogService;
    }

    public override string Text => "Local dll reference";
    public override object Image => ResourcesHelperIDE.AddLibraryReferenceUri;

    public override void Execute(object parameter)
    {
      var dllPath = dialogService.DisplayOpenFileDialog("dll  files | *.dll");
      // A null path from the dialog ends the command with no change.
      if (dllPath != null)
      {
        var addCopy = dialogService.ShowDialogYN("Would you like to include the dll into the lib folder of this project? If you press 'No', instead of copying the dll locally, a direct reference will be created to the source dll. Direct references are useful if you are rebuilding the dll in another IDE (e.g. Visual Studio), however, the reference will likely break if you attempt to build this project on a differnt machine.", "Include dll in project?");

        // Yes copies the dll through AddLibDll. No records the original path in the
        // configuration's References, so the project depends on that file staying where it is.
        if (addCopy)
        {
          node.project.AddLibDll(dllPath);            
        }
        else
        {
          node.project.ConfigFile.UpdateConfiguration(c =>
          {              
            c.References.Add(dllPath);
          });
        }
      }
    }

    /// <summary>
    /// Always enabled, unlike the commands that track project state.
    /// </summary>
    public override bool CanExecute(object parameter)
    {
      return true;
    }    
  }

  private class AddContentFileCommand : ContextCommand
  {
    private readonly ProjectNode node;
    private readonly IDialogService dialogService;

    public AddContentFileCommand(ProjectNode node, IDialogService dialogService)
    {
      this.node = node;
      this.dialogService = dialogService;
    }

    public override string Text => "Existing file (as content)";
    public override object Image => ResourcesHelperIDE.AddFileUri;

    public override void Execute(object parameter)
    {
      // The filter accepts any file type; a null path leaves the project unchanged.
      var filePath = dialogService.DisplayOpenFileDialog("all files | *.*");
      if (filePath != null)
        node.project.ImportContentItem(filePath);
    }

    public override bool CanExecute(object parameter)
    {
      return true;
    }    
  }

  /// <summary>
  /// Only the new name is used, and the container performs the rename on the project.
  /// </summary>
  protected override void DoRename(string oldName, string newName)
  {
    container.Rename(Project, newName);
  }

  private class SetAsActiveCommand : ContextCommand
  {
    private readonly ProjectNode node;
    private readonly ProjectsSource projectsSource;

    public SetAsActiveCommand(ProjectNode node, ProjectsSource projectsSource)
    {
      this.node = node;
      this.projectsSource = projectsSource;
    }

    public override string Text => "Set as active project";
    public override object Image => ResourcesHelperIDE.AsteriskUri;

    public override void Execute(object parameter)
    {
      // IsBold on each node compares against this selection, so only the chosen project's node
      // reports bold.
      projectsSource.SelectedProject = node.project;
    }
  }

  private class BuildCommand : ContextCommand
  {
    private readonly ProjectNode node;
    private readonly IDialogService dialogService;

    public BuildCommand(ProjectNode node, IDialogService dialogService)
    {
      this.node = node;
      // The subscription lives as long as the project holds this command. State changes then make
      // the menu query CanExecute again.
      this.node.project.StateChanged += Module_StateChanged;
      this.dialogService = dialogService;
    }

    private void Module_StateChanged(object sender, EventArgs e)
    {
      OnCanExecuteChanged();
    }

    public override string Text => "Build";
    public override object Image => ResourcesHelperIDE.Build16Uri;

    /// <summary>
    /// async void cannot surface exceptions to the caller, so everything is caught here. Run is
    /// reached only after BuildAsync completes, and an exception from Run is also reported as a
    /// build failure.
    /// </summary>
    public override async void Execute(object parameter)
    {
      try
      {
        await node.project.BuildAsync();
        node.project.Run();
      }
      catch (Exception ex)
      {
        dialogService.ShowError(ex, "Failed to build project!");
      }
    }

    public override bool CanExecute(object parameter)
    {
      // Read from the project's current state on every query, not cached.
      return node.project.State.CanBuild;
    }
  }

  private class PublishCommand : ContextCommand
  {
    private readonly ProjectNode node;
    private readonly WindowService windowService;

    public PublishCommand(ProjectNode node, WindowService windowService)
    {
      this.node = node;
      this.node.project.StateChanged += Module_StateChanged;
      this.windowService = windowService;
    }

    private void Module_StateChanged(object sender, EventArgs e)
    {
      OnCanExecuteChanged();
    }

    public override string Text => "Publish";
    public override object Image => ResourcesHelperIDE.PublishUri;

    /// <summary>
    /// Enablement follows State.CanPublish. The dialog itself receives the project to publish.
    /// </summary>
    public override void Execute(object parameter)
    {
      windowService.ShowPublishDialog(node.project);
    }

    public override bool CanExecute(object parameter)
    {
      return node.project.State.CanPublish;
    }
  }

  private class ManagePackagesCommand : ContextCommand
  {
    private readonly ProjectNode node;
    private readonly WindowService windowService;

    public ManagePackagesCommand(ProjectNode node, WindowService windowService)
    {
      this.node = node;
      this.node.project.StateChanged += Module_StateChanged;
      this.windowService = windowService;
    }

    private void Module_StateChanged(object sender, EventArgs e)
    {
      OnCanExecuteChanged();
    }

    public override string Text => "Manage packages";
    public override object Image => ResourcesHelperIDE.ManagePackagesUri;

    public override void Execute(object parameter)
    {
      windowService.ShowPackageManager(node.project);
    }

    /// <summary>
    /// Reflects CanManageDependencies at query time; the package manager window gets the project
    /// directly.
    /// </summary>
    public override bool CanExecute(object parameter)
    {
      return node.project.State.CanManageDependencies;
    }
  }

  private class RestorePackagesCommand : ContextCommand
  {
    private readonly ProjectNode node;
    private readonly IDialogService dialogService;

    public RestorePackagesCommand(ProjectNode node, IDialogService dialogService)
    {
      this.node = node;
      this.node.project.StateChanged += Module_StateChanged;
      this.dialogService = dialogService;
    }

    private void Module_StateChanged(object sender, EventArgs e)
    {
      OnCanExecuteChanged();
    }

    public override string Text => "Restore all packages";
    public override object Image => ResourcesHelperIDE.RestoreUri;

    /// <summary>
    /// Same pattern as the build command: the failure is shown in a dialog instead of escaping the
    /// async void method.
    /// </summary>
    public override async void Execute(object parameter)
    {
      try
      {
        await node.project.RestorePackagesAsync();
      }
      catch (Exception ex)
      {
        dialogService.ShowError(ex, "Failed to restore packages!");
      }
    }

    public override bool CanExecute(object parameter)
    {
      return node.project.State.CanRestore;
    }
  }

  /// <summary>
  /// Project nodes can always be renamed; DoRename routes the change through the container.
  /// </summary>
  public override bool CanRename()
  {
    return true;
  }

  /// <summary>
  /// True only for the node whose project the projects source currently holds as SelectedProject.
  /// </summary>
  public override bool IsBold => projectsSource.SelectedProject == project;
}
}
