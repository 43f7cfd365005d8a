/*
 * Tracks which open Excel workbooks carry an app manifest and reports each app as it is added or
 * removed. Workbook activation, save, close and runtime rebuild requests all go through OnAdded
 * and OnRemoved, which keep two pieces of shared state: manifests keyed by workbook full name and
 * the workbooks whose app the user refused to trust. OnAdded asks for trust before storing a
 * manifest and raising ApplicationAdded, and OnRemoved drops both entries and raises
 * ApplicationRemoved. Start hands AttachToApplication to the Excel accessor.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using RalneRa.XLL.ModelBinding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace RalneRa.XLL
{
    public class AppAddedArgs : EventArgs
    {
        public AppAddedArgs(ApplicationStartInfo applicationInfo, bool shouldRefreshFunctions)
        {
            ApplicationInfo = applicationInfo;
            ShouldRecalculate = shouldRefreshFunctions;
        }

        public ApplicationStartInfo ApplicationInfo { get; }
        public bool ShouldRecalculate { get; }
    }

    public class AppRemovedArgs : EventArgs
    {
        public AppRemovedArgs(ApplicationStartInfo applicationInfo, bool shouldRefreshFunctions)
        {
            ApplicationInfo = applicationInfo;
            ShouldRefreshFunctions = shouldRefreshFunctions;
        }

        public ApplicationStartInfo ApplicationInfo { get; }
        public bool ShouldRefreshFunctions { get; }
        public Task RemovalTask { get; set; }
    }

    partial class WorkbookApplicationsContainer : IApplicationsContainer
    {
        public event EventHandler<AppAddedArgs> ApplicationAdded;
        public event EventHandler<AppRemovedArgs> ApplicationRemoved;

        /// <summary>
        /// Keyed by workbook FullName, and holding only apps that passed the trust check, so it
        /// doubles as the list GetManifests returns.
        /// </summary>
        Dictionary<string, ApplicationStartInfo> workbookManifests = new Dictionary<string, ApplicationStartInfo>();
        /// <summary>
        /// Workbooks whose trust prompt was answered no; OnAdded skips them so the user is not
        /// asked again on every activation.
        /// </summary>
        HashSet<Workbook> untrustedWorkbooks = new HashSet<Workbook>();

        private readonly IExcelAccessor excelAccessor;
        private readonly RuntimeClientAPI runtimeClientAPI;
        private readonly ISyncRunner syncRunner;
        private readonly TrustedAppsCollection trustedAppsCollection;
        private readonly IDialogService dialogService;

        public WorkbookApplicationsContainer(IExcelAccessor excelAccessor,
            RuntimeClientAPI runtimeClientAPI, ISyncRunner syncRunner,
            TrustedAppsCollection trustedAppsCollection, IDialogService dialogService)
        {
            this.excelAccessor = excelAccessor;
            this.runtimeClientAPI = runtimeClientAPI;
            this.syncRunner = syncRunner;
            this.trustedAppsCollection = trustedAppsCollection;
            this.dialogService = dialogService;
        }

        public void Start()
        {
            excelAccessor.Run(AttachToApplication);
        }

        void Application_WorkbookAfterSave(Microsoft.Office.Interop.Excel.Workbook Wb, bool Success) //event
        {
            //note: this happens both for regular File/Save and File/Save As
            if (!workbookManifests.ContainsKey(Wb.FullName))
            {
                // Save As changes FullName, so the old key no longer matches any open workbook.
                // For example, "Book1" saved as "C:\x.xlsx" leaves the "Book1" entry stale; it is
                // removed here and the activate path re-adds the app under "C:\x.xlsx".
                var openNames = Wb.Application.Workbooks.Cast<Workbook>().Select(w => w.FullName).ToList();
                workbookManifests.Where(x => !openNames.Contains(x.Key)).ToList()
                    .ForEach(x =>
                    {
                        OnRemoved(x.Key, x.Value);
                    });

                Application_WorkbookActivate(Wb);
            }
        }

        void RuntimeClientAPI_WorkbookAppStartRequested(object sender, WorkbookAppStartRequest e) //event
        {
            string workbookFullName = e.Location.StoreName;

            ApplicationStartInfo old;
            // Any earlier entry is removed first, so listeners always see a removal before the
            // rebuilt app is added under the same name.
            if (workbookManifests.TryGetValue(workbookFullName, out old))
            {
                OnRemoved(workbookFullName, old);
            }

            excelAccessor.Run(a =>
            {
                var wb = a.GetWorkbook(workbookFullName);
                // An explicit start request clears an earlier refusal, so the trust prompt is
                // shown again instead of being silently skipped.
                untrustedWorkbooks.Remove(wb);

                // A rebuild request implies the workbook has a manifest, so finding none is
                // treated as an error rather than ignored.
                var startInfo = TryCreateApplicationStartInfo(wb, e.AttachDebugger, e.SourceCodeLocation, e.DebuggerChannel, e.RunInSeparateProcess)
                    .Reduce(() => throw new InvalidOperationException("WorkbookModuleBuilt event received, but manifest not found! This is most likely a bug in RalneRa."));

                // Passing true as rebuilding forces listeners to refresh functions.
                OnAdded(wb, startInfo, true);
            });
        }

        void WorkbookClosed(string wbFullName) //event
        {
            ApplicationStartInfo old;
            if (workbookManifests.TryGetValue(wbFullName, out old))
            {
                OnRemoved(wbFullName, old);
            }
        }

        void Application_WorkbookActivate(Microsoft.Office.Interop.Excel.Workbook Wb) //event
        {
            //workbook can appear without firing WorkbookModuleBuilt in some cases - e.g. File -> New
            if (!workbookManifests.ContainsKey(Wb.FullName))
            {
                // Passive discovery: a workbook without a single manifest produces no option value
                // and nothing is added.
                TryCreateApplicationStartInfo(Wb, false, null, null, false)
                    .Do(m =>
                      {
                          OnAdded(Wb, m, false);
                      });
            }
        }

        private void OnAdded(Workbook workbook, ApplicationStartInfo appInfo, bool rebuilding)
        {
            // Refused workbooks return quietly, with no prompt and no event.
            if (untrustedWorkbooks.Contains(workbook))
                return;

            bool trusted = trustedAppsCollection.IsTrusted(appInfo.Manifest);

            if (!trusted)
            {
                // A yes stores trust with the manifest and root folder, so later IsTrusted checks
                // pass without prompting.
                trusted = dialogService.ShowDialogYN($"This workbook ({workbook.Name}) contains a RalneRa app that needs your permission to run. Do you trust this code to run on your machine?", "Trust this document?");
                if (trusted)
                {
                    trustedAppsCollection.TrustApp(appInfo.Manifest, appInfo.RootFolderLocation);
                }
                else
                {
                    untrustedWorkbooks.Add(workbook);
                }
            }

            if (trusted)
            {
                workbookManifests[workbook.FullName] = appInfo;
                // Functions are refreshed when rebuilding or when the manifest declares any
                // Post-kind function; otherwise listeners are told no refresh is needed.
                bool shouldRefreshFunctions =
                    rebuilding || appInfo.Manifest.Functions.Any(f => f.Kind == FunctionKind.Post);
                ApplicationAdded?.Invoke(this, new AppAddedArgs(appInfo, shouldRefreshFunctions));
            }
        }

        private void OnRemoved(string wbFullName, ApplicationStartInfo rid)
        {
            workbookManifests.Remove(wbFullName);
            // Reading FullName on a workbook COM object can throw after it closes; the catch
            // returns false, which keeps that entry instead of failing the removal.
            untrustedWorkbooks.RemoveWhere(r =>
            {
                try { return r.FullName == wbFullName; } catch { return false; }
            });

            // Removal always reports false for refreshing functions.
            ApplicationRemoved?.Invoke(this, new AppRemovedArgs(rid, false));
        }

        public IEnumerable<ApplicationStartInfo> GetManifests()
        {
            // Returns the dictionary's live Values view, so later additions and removals show
            // through it, and changing the dictionary while enumerating it throws.
            return workbookManifests.Values;
        }

        /// <summary>
        /// Create start info from the application manifest stored in the workbook
        /// </summary>
        Option<ApplicationStartInfo> TryCreateApplicationStartInfo(Workbook wb, bool debug, Rid sourceLocation, string debuggerChannel, bool runInSeparateProcess)
        {
            var store = new WorkbookDataStore(new SimpleWorkbookAccessor(wb, syncRunner));

            return store.FindFiles("application.manifest", "")
                .Select(mf =>
                {
                    var manifest = ApplicationManifest.Deserialize(store.ReadAsString(mf));
                    var manifestParentFolderLocation = store.PathResolver.GetParent(mf);
                    var manifestParentFolderRid = store.GetRid(manifestParentFolderLocation);

                    // Rooting the store at the manifest's folder makes paths inside the app
                    // resolve relative to that folder rather than the workbook root.
                    var workbookStore = new RelativeDataStore(store, manifestParentFolderLocation);

                    // Per-user storage lives in a JSON file named after the application id under
                    // the roaming AppData folder, so workbooks carrying the same app id share one
                    // file.
                    var userStorageLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2", "WorkbookAppsStorage", $"{manifest.ApplicationId}.json");

                    return new ApplicationStartInfo(manifest, manifestParentFolderRid, userStorageLocation, true, wb.Name, workbookStore, debug, sourceLocation, debuggerChannel, runInSeparateProcess);
                })
                .SingleOptional();
        }
    }
}
