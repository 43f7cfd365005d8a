/*
 * Defines a project as a package container that owns content items, code files, library DLLs and
 * folders, and drives build, run, debug, package restore and publish. Changes are announced
 * through events for items added, modified, saved, deleted and moved, and for folder structure,
 * state, configuration, unload and build completion. Lookups by path and build output come back as
 * Option values, so a missing result is something the caller must check.
 */
using RalneRa.Apps.Contract;
using RalneRa.Debugger;
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem
{
    public interface IProject : NuGet.IPackageContainer
    {
        event EventHandler Unloaded;

        event EventHandler ConfigurationChanged;

        Apps.ProjectConfiguration Configuration { get; }

        ProjectState State { get; }

        event EventHandler StateChanged;

        event EventHandler FolderStructureChanged;

        event EventHandler<ProjectServices.ItemEventArgs> ItemAdded;

        event EventHandler<ProjectServices.ItemModifiedEventArgs> ItemModified;

        event EventHandler<ProjectServices.ItemEventArgs> ItemSaved;

        event EventHandler<ProjectServices.ItemEventArgs> ItemDeleted;

        event EventHandler<ProjectServices.ItemMovedEventArgs> ItemMoved;

        IPathResolver PathResolver { get; }

        IEnumerable<ProjectItem> GetContentItems();

        /// <summary>
        /// The new item is built by the supplied function from a string, so any ProjectItem subtype
        /// can be added through this one method.
        /// </summary>
        ProjectItem AddContentItem(string name, Func<string, ProjectItem> itemCreatorFunc);

        void RemoveContentItem(ProjectItem item);
        void MoveContentItem(ProjectItem item, string destinationPath);

        void ImportContentItem(string localFilePath);

        Option<BuildOutputFiles> TryGetOutput();

        IEnumerable<DllItem> GetLibDlls();

        DllItem AddLibDll(string fileSystemPath);

        /// <summary>
        /// Adds a DLL from an in-memory byte array under the given file name, instead of from a
        /// file system path.
        /// </summary>
        DllItem AddLibDll(string fileName, byte[] bytes);

        void RemoveLibDll(DllItem dll);

        ProjectConfigFile ConfigFile { get; }

        IBreakpointStore BreakpointsStore { get; }

        IEnumerable<CodeFile> GetCodeFiles();

        CodeFile AddCodeFile(string path, string text);
        /// <summary>
        /// Overload taking the folder and the file name separately instead of one combined path.
        /// </summary>
        CodeFile AddCodeFile(string folderPath, string name, string text);

        void RemoveCodeItem(CodeFile file);

        void MoveItem(TxtFileItem file, string newPath);

        void Save(ProjectItem projectItem);

        Option<T> TryGetItem<T>(string path) where T : ProjectItem;

        IEnumerable<ProjectItem> GetItems(string folderPath, bool recursive = false);

        IEnumerable<string> GetFolders(string folder);        
        string NewFolder(string path);
        bool FolderExists(string folder);
        void ClearFolder(string folder);
        void DeleteFolder(string folder);
        void MoveFolder(string path, string proposedParent);

        void Run();

        /// <summary>
        /// runAppInOwnProcess selects whether the app is debugged in a separate process.
        /// </summary>
        void Debug(string channel, bool runAppInOwnProcess);

        Task BuildAsync(System.Threading.CancellationToken cancellationToken = default);

        event EventHandler BuildCompleted;

        Task RestorePackagesAsync();

        Task PublishAsync(string repositoryId);


    }
}
