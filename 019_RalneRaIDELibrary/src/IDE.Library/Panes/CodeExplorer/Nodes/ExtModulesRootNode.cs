/*
 * Builds the root of the extension-project tree and keeps its children in step with the project
 * container. The root holds the services only to hand them to each ExtensionProjectNode it
 * creates. It re-syncs its children whenever the container reports that its project list changed.
 * Its NewModuleCommand asks the user for a project name and language and creates the project in
 * the same container.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Model;
using RalneRa.Runtime.Client;
using Thingie.WPF.Controls.ObjectExplorer;
using RalneRa.UI.Panes.CodeExplorer.Commands;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

public class ExtModulesRootNode :  NodeVM
{
    public const string NAME = "Machine";
    
    private readonly ProjectsSource projectsSource;
    private readonly ExtensionProjectsContainer moduleManager;
    private readonly Workspace2 workspace;
    private readonly IDialogService dialogService;
    private readonly Services.WindowService windowService;
    private readonly ISyncRunner syncRunner;

    public override object Image => ResourcesHelperIDE.ComputerUri;

    public ExtModulesRootNode(
            ProjectsSource projectsSource, 
            ExtensionProjectsContainer moduleManager, 
            Workspace2 workspace, 
            IDialogService dialogService, 
            Services.WindowService windowService, 
            ISyncRunner syncRunner) 
        : base(NAME)
    {
        this.projectsSource = projectsSource;
        this.moduleManager = moduleManager;
        this.workspace = workspace;
        this.dialogService = dialogService;
        this.windowService = windowService;
        this.syncRunner = syncRunner;

        ContextCommands.Add(new NewModuleCommand(this, moduleManager, dialogService, windowService));

        // Every ProjectsListChanged event, not only additions, triggers a full re-sync of the
        // child nodes.
        this.moduleManager.ProjectsListChanged += ModuleManager_ModuleAdded;
        
        // Starts expanded so the projects are visible without a click.
        IsExpanded = true;
    }

    private void ModuleManager_ModuleAdded(object sender, EventArgs e) 
        => PopulateNodes(Nodes);

    /// <summary>
    /// SyncList pairs projects and nodes by comparing project and node names. addNode builds an
    /// ExtensionProjectNode with the root's services for a project, and removeNode drops a node
    /// from the same collection. Cast throws if the container holds any project that is not an
    /// ExtensionsProject.
    /// </summary>
    protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
        => moduleManager.Projects.Cast<ExtensionsProject>()
            .SyncList(
                nodesCollection: nodes,
                checkIdentity: (m, n) => m.Name == n.Name,
                addNode: (m, _) => nodes.Add(new ExtensionProjectNode(
                            project: m, 
                            projectsSource: projectsSource, 
                            moduleManager: moduleManager, 
                            workspace: workspace, 
                            dialogService: dialogService, 
                            windowService: windowService, 
                            syncRunner: syncRunner)
                ), 
                removeNode: n => nodes.Remove(n));
    
    public class NewModuleCommand : ContextCommandWithErrorNotification
    {
        private readonly ExtModulesRootNode node;
        private readonly ExtensionProjectsContainer moduleManager;
        private readonly IDialogService dialogService;
        private readonly Services.WindowService windowService;

        public NewModuleCommand(
                ExtModulesRootNode node, 
                ExtensionProjectsContainer projectsContainer, 
                IDialogService dialogService,
                Services.WindowService windowService) 
            : base(dialogService)
        {
            this.node = node;
            moduleManager = projectsContainer;
            this.dialogService = dialogService;
            this.windowService = windowService;
        }

        public override string Text => "New extension project";
        public override object Image => ResourcesHelperIDE.NewModuleUri;

        /// <summary>
        /// The dialog is seeded with a name built from the "Project{0}" pattern and the existing
        /// project names; the callback runs with the name and language the user chose.
        /// </summary>
        protected override void DoExecute()
            => windowService.NewProject(
                    NumberedStringHelper.Next("Project{0}", moduleManager.Projects.Select(m => m.Name)
                ))
                .Do(x =>
                    {
                        // The user may have typed any name, so uniqueness is checked again here;
                        // the comparison is exact and case-sensitive, so "Project1" and "project1"
                        // count as different.
                        if (moduleManager.Projects.Any(m => m.Name == x.ProjectName))
                            throw new ArgumentException("A project with that name already exists");
        
                        moduleManager.NewProject(x.ProjectName, x.ProjectLanguage);
                        node.IsExpanded = true;
                    }
                );
    }
}
