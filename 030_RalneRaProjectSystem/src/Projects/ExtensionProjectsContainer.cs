/*
 * Manages extension projects kept as top-level folders of a data store, pairing each project with
 * a RelativeDataStore rooted at its folder. The constructor reads the folder list right away, but
 * projects are built and initialized only when the list is first accessed. A project that fails to
 * initialize is logged and kept in the list. Creating and deleting projects update the dictionary
 * and raise OnProjectsListChanged. Move and Rename rebase the project's store and rename the
 * project, but raise no list-changed notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using NLog;
using RalneRa.Logging;
using RalneRa.Runtime.Client;
using Unity;
using Torbenex.Client;
using RalneRa.Engines;
using RalneRa.Tools;
using RalneRa.FileSystem;

namespace RalneRa.ProjectSystem
{
    public class ExtensionProjectsContainer : ProjectsContainer
    {
        private static ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps each project to the store that holds its files, and Move and Rename look that store
        /// up to rebase it.
        /// </summary>
        private readonly Lazy<Dictionary<ProjectWithScripting, RelativeDataStore>> projectsList;
        private readonly IDataStore store;
        private readonly ExtensionsContainer extensionModulesContainer;
        private readonly IRuntimeClientAPI runtimeApi;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ISyncRunner syncRunner;
        private readonly IUnityContainer unityContainer;
        private readonly ILicenseManager licenseManager;
        private readonly ISQLCodeSettings sqlCodeSettings;

        public ExtensionProjectsContainer(
            IDataStore store,
            ExtensionsContainer extensionsContainer,
            IRuntimeClientAPI runtimeApi,
            ICredentialsResolutionStrategy credentialsResolutionStrategy,
            ISyncRunner syncRunner,
            IUnityContainer unityContainer,
            LogCollectorService logCollectorService,
            ILicenseManager licenseManager,
            ISQLCodeSettings sqlCodeSettings)
        {
            // The folder list is requested here at construction, and the lazy factory below uses
            // this value rather than asking the store again.
            var folders = store.GetFolders("");
            this.store = store;
            this.licenseManager = licenseManager;
            this.extensionModulesContainer = extensionsContainer;
            this.runtimeApi = runtimeApi;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.syncRunner = syncRunner;
            this.unityContainer = unityContainer;
            this.sqlCodeSettings = sqlCodeSettings;

            this.projectsList = new Lazy<Dictionary<ProjectWithScripting, RelativeDataStore>>(() =>
            {
                // Each folder becomes an ExtensionsProject named by the last part of the folder
                // path, working over a store relative to that folder.
                var projects = folders.Select(f => new { folder = f, store = new RelativeDataStore(store, f) })
                    .ToDictionary(x => (ProjectWithScripting) new ExtensionsProject(x.store, store.PathResolver.GetName(x.folder), licenseManager, this.extensionModulesContainer, this.runtimeApi, this.credentialsResolutionStrategy, this.syncRunner, this.unityContainer, this.sqlCodeSettings), x => x.store);
                projects.Keys.ForEach(p =>
                {
                    // Each project has its own try block, so one failing Initialize neither stops
                    // the others nor drops that project from the dictionary.
                    try
                    {
                        p.Initialize();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Failed to initialize project " + p.Name);
                    }
                });
                return projects;
            });
        }

        protected override void DoDelete(ProjectWithScripting project)
        {
            // The project is taken out of the list before it deletes itself, and listeners are
            // notified last.
            this.projectsList.Value.Remove(project);
            project.Delete();
            OnProjectsListChanged();
        }

        public void Move(ProjectWithScripting project, string newPath)
        {
            // The Dictionary indexer throws KeyNotFoundException for a project this container does
            // not hold.
            this.projectsList.Value[project].RebaseTo(newPath);
            project.Name = this.store.PathResolver.GetName(newPath);
        }

        public ExtensionsProject NewProject(string id, Language language = Language.CSharp)
        {
            // The id serves both as the folder name under the root store and as the project's
            // name.
            var store = new RelativeDataStore(this.store, id);
            var project = new ExtensionsProject(store, id, licenseManager, extensionModulesContainer, runtimeApi, credentialsResolutionStrategy, syncRunner, unityContainer, sqlCodeSettings);
            // Initialize runs before any file is added, and then the application file and a
            // "Class1" class are created in the project's root folder.
            project.Initialize(true, language);
            project.CreateApplicationFile();
            project.AddClassFile("", "Class1");
            // The project is added and announced only after it has been set up, so listeners see
            // it with its initial files.
            this.projectsList.Value.Add(project, store);
            OnProjectsListChanged();
            return project;
        }

        public override void Rename(ProjectWithScripting project, string newName)
        {
            var store = this.projectsList.Value[project];
            // The new path is derived from the project's current store base path, and Move then
            // rebases the store and sets the name from that path.
            Move(project, this.store.PathResolver.ChangeFolderName(store.BasePath, newName));
        }

        /// <summary>
        /// The first access triggers the lazy loading and initialization of all projects found in
        /// the folders.
        /// </summary>
        public override IEnumerable<ProjectWithScripting> Projects => this.projectsList.Value.Keys;
    }
}
