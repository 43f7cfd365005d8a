/*
 * Tree node for one extension project, adding a confirmed delete and an Open in File Explorer
 * command on top of ProjectNode. Its icon switches between an open and a closed folder as the node
 * expands or collapses.
 */
using System;
using System.Diagnostics;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.Model;
using Thingie.WPF.Controls.ObjectExplorer;
using NLog;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

internal class ExtensionProjectNode : ProjectNode
{
    private readonly ProjectsContainer moduleManager;
    private readonly IDialogService dialogService;
    
    private static readonly Logger logger = LogManager.GetLogger("ExtensionProjectNode");

    public ExtensionProjectNode(
            ExtensionsProject project, 
            ProjectsSource projectsSource, 
            ProjectsContainer moduleManager, 
            Workspace2 workspace, 
            IDialogService dialogService, Services.WindowService windowService, 
            ISyncRunner syncRunner) 
        : base(projectsSource, project, moduleManager, workspace, dialogService, windowService, syncRunner)
    {
        this.moduleManager = moduleManager;
        this.dialogService = dialogService;

        ContextCommands.Add(new SeparatorMenuItem());
        ContextCommands.Add(new OpenModuleInFileExplorerCommand(this));
    }

    public override object Image => IsExpanded 
        ? ResourcesHelperIDE.OpenModuleFolderUri
        : ResourcesHelperIDE.ClosedModuleFolderUri;
    
    /// <summary>
    /// Image depends on IsExpanded, so the setter also raises a change for Image; without it a
    /// bound view would keep showing the old folder icon.
    /// </summary>
    public override bool IsExpanded 
    {
        get => base.IsExpanded;
        set
        {
            base.IsExpanded = value;
            OnPropertyChanged(nameof(Image));
        }
    }

    public override void Delete()
    {
        var message = "Are you sure?";
        if (dialogService.ShowDialogYN(message, "Delete project"))
        {
            try
            {
                // Every code file of the project is closed before the container deletes the
                // project. An exception from either step is shown to the user and logged rather
                // than thrown.
                Project.GetCodeFiles().ForEach(cf => cf.Close());
                moduleManager.Delete(Project);
            }
            catch (Exception e)
            {
                dialogService.ShowError(e, "Failed to delete project");
                logger.Error(e, "Failed to delete project");
            }
        }
    }
    
    private class OpenModuleInFileExplorerCommand(ExtensionProjectNode node) : ContextCommand
    {
        public override string Text => "Open in File Explorer";
        public override object Image => ResourcesHelperIDE.OpenFolderInFileExplorerUri;
        
        /// <summary>
        /// Passes the project's source folder path to Process.Start; CanExecute returns true, so
        /// the command is always enabled.
        /// </summary>
        public override void Execute(object parameter) 
            => Process.Start(node.Project.SourceRid.Path);
        
        public override bool CanExecute(object parameter) => true;
    }
}
