/*
 * Tracks the applications installed as packages in a folder. Each package is expected to hold one
 * application.manifest, which is read into an ApplicationStartInfo and kept in a dictionary keyed
 * by name that is built lazily on first use. Adding, removing or restarting a package first
 * updates that dictionary, then raises ApplicationAdded or ApplicationRemoved so listeners can
 * load or unload the app. Removal hands back the task carried by AppRemovedArgs, so package
 * operations can await the listeners before touching files. Start requests from the runtime client
 * rebuild an app's start info with debugger and separate-process options.
 */
using RalneRa.Apps.Contract;
using RalneRa.NuGet;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using RalneRa.Runtime.Library.Excel;
using RalneRa.XLL.Logging;
using RalneRa.XLL.ModelBinding;
using RalneRa.XLL.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Unity.Resolution;

namespace RalneRa.XLL.ApplicationContainers
{
    internal class FolderApplicationsContainer : ExtensionsContainer, IApplicationsContainer
    {
        /// <summary>
        /// Keyed by package name; the first read of Value runs FindManifests, so the package scan
        /// happens only when something asks for the apps.
        /// </summary>
        private Lazy<Dictionary<string, ApplicationStartInfo>> lazyManifests;
        private IRalneRaLogger logger;

        public FolderApplicationsContainer(RuntimeClientAPI runtimeClientAPI, BackgroundLogManager runtimeLogManager)
        {
            lazyManifests = new Lazy<Dictionary<string, ApplicationStartInfo>>(FindManifests);
            logger = runtimeLogManager.GetLogger("FolderApplicationsContainer");
            runtimeClientAPI.ExtensionAppStartRequested += RuntimeClientAPI_ExtensionAppStartRequested;
        }

        private void RuntimeClientAPI_ExtensionAppStartRequested(object sender, ExtAppStartRequest e)
        {
            // An app that is already loaded is removed first, without refreshing functions, so
            // listeners see a removal before the new addition replaces the entry.
            if (lazyManifests.Value.TryGetValue(e.Name, out var oldAppInfo))
                RemoveApp(e.Name, oldAppInfo, false);

            // The catalog is reloaded before GetPackage so the lookup sees the current catalog.
            ReloadCatalog();
            var dependency = GetPackage(e.Name);
            ApplicationStartInfo newRid = CreateStartApplicationInfo(dependency, e.AttachDebugger, e.SourceCodeLocation, e.DebuggerChannel, runAppInOwnProcess: e.RunInSeparateProcess);
            Add(dependency.Metadata.Name, newRid);
        }

        public event EventHandler<AppAddedArgs> ApplicationAdded;

        public event EventHandler<AppRemovedArgs> ApplicationRemoved;

        public override async Task AddPackageAsync(Dependency dependency)
        {
            // For a package that is already known, the old app is removed and its listeners
            // awaited before the base class adds the package again.
            if (lazyManifests.Value.TryGetValue(dependency.Metadata.Name, out var appInfo))
            {
                AsyncHelperDNA.EnsureHasSyncContext();
                await RemoveApp(dependency.Metadata.Name, appInfo, shouldRefreshFunctions: true);
            }

            AsyncHelperDNA.EnsureHasSyncContext();
            await base.AddPackageAsync(dependency);
            ApplicationStartInfo startAppInfo = CreateStartApplicationInfo(dependency);
            Add(dependency.Metadata.Name, startAppInfo);
        }

        public override async Task RemovePackageAsync(string packageName, bool removeArtifacts)
        {
            bool isSafeToRemove = false;
            // Package files are removed only if the app deactivated without error or was never
            // loaded; if a removal listener throws, the error is logged and the package stays.
            if (lazyManifests.Value.TryGetValue(packageName, out var appInfo))
            {
                try
                {
                    AsyncHelperDNA.EnsureHasSyncContext();
                    await RemoveApp(packageName, appInfo, true);
                    isSafeToRemove = true;
                }
                catch (Exception ex)
                {
                    logger.Error($"Error while deactivating app '{packageName}' before removal!", ex);
                }
            }
            else isSafeToRemove = true;

            if(isSafeToRemove)
            {
                AsyncHelperDNA.EnsureHasSyncContext();
                await base.RemovePackageAsync(packageName, removeArtifacts);
            }
        }


        public IEnumerable<ApplicationStartInfo> GetManifests()
        {
            return lazyManifests.Value.Values;
        }

        private Dictionary<string, ApplicationStartInfo> FindManifests()
        {
            // A package whose manifest can't be located is skipped; a second package with the same
            // name makes Add throw.
            Dictionary<string, ApplicationStartInfo> d = new Dictionary<string, ApplicationStartInfo>();            
            foreach(var ext in GetPackagesList())
            {
                try
                {
                    ApplicationStartInfo rid = CreateStartApplicationInfo(ext);
                    d.Add(ext.Metadata.Name, rid);
                }
                catch(System.EntryPointNotFoundException)
                {
                }
            }
            return d;
        }

        private ApplicationStartInfo CreateStartApplicationInfo(Dependency d)
        {
            return CreateStartApplicationInfo(d, debug: false, sourceCodeLocation: null, debuggerChannel: null, runAppInOwnProcess: false);
        }
        private ApplicationStartInfo CreateStartApplicationInfo(Dependency d, bool debug, Rid sourceCodeLocation, string debuggerChannel, bool runAppInOwnProcess)
        {
            // Every application.manifest under the package's folder is read, its parent folder
            // becomes the app's home store, and "Data" inside that folder becomes the data folder.
            // The fallback given to Reduce logs the failure and throws
            // EntryPointNotFoundException, which FindManifests catches.
            var folder = GetDestinationFolderName(d);
            return Store.FindFiles("application.manifest", folder)
                .Select(mf =>
                {
                    var manifest = ApplicationManifest.Deserialize(Store.ReadAsString(mf));
                    var store = Store.Sub(Store.PathResolver.GetParent(mf)); // App Home Folder                   
                    var rid = store.GetRid(""); // App Home Folder
                    var dataFolder = store.GetRid("Data").Path; // ./Data
                    return new ApplicationStartInfo(manifest, rid, dataFolder, false, manifest.ApplicationId, store, debug, sourceCodeLocation, debuggerChannel, runAppInOwnProcess);
                })
                .SingleOptional()
                .Reduce(() =>
                {
                    logger.Error("Failed to locate manifest file in package " + d.Metadata.Name);
                    throw new System.EntryPointNotFoundException($"Failed to locate application.manifest in package {d.Metadata.Name}");
                });
        }

        private void Add(string name, ApplicationStartInfo rid)
        {
            // The indexer overwrites any entry with the same name, so re-adding an app replaces it
            // rather than throwing.
            lazyManifests.Value[name] = rid;
            ApplicationAdded?.Invoke(this, new AppAddedArgs(rid, true));
        }

        private Task RemoveApp(string name, ApplicationStartInfo rid, bool shouldRefreshFunctions)
        {
            lazyManifests.Value.Remove(name);            
            var args = new AppRemovedArgs(rid, shouldRefreshFunctions);
            ApplicationRemoved?.Invoke(this, args);
            // The task is read from the args after all handlers have run, letting callers await
            // the removal.
            return args.RemovalTask;
        }
    }
}
