/*
 * Narrows the workbook project container to the Excel window that created it and to its active
 * workbook. The window handle is read once at construction, and workbooks are checked only while
 * Excel still reports that same handle. Each workbook data store is wrapped in a synchronised
 * store, and every wrapper is tracked so Dispose can dispose all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;
using RalneRa.ProjectSystem.Visitors;
using System.Collections;
using System.Collections.Concurrent;
using System.Data;
using System.Security.Permissions;
using RalneRa.Runtime.Client;
using RalneRa.Apps.Contract;
using RalneRa.Engines;
using RalneRa.FileSystem;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Tools;
using Unity;
using Torbenex.Client;
using RalneRa.Logging;

namespace RalneRa.Services
{
    sealed class WorkbookProjectsManagerDockedIDE : WorkbookProjectsContainer, IDisposable
    {
        private readonly int hwndFilter;
        private readonly IExcelAccessor excelAccessor;
        private List<IDisposable> disposables = new List<IDisposable>();

        public WorkbookProjectsManagerDockedIDE(IExcelAccessor excelAccessor,
            IRuntimeClientAPI moduleNotificationSender,
            ICredentialsResolutionStrategy credentialsResolutionStrategy,
            IUnityContainer unityContainer,
            ILicenseManager licenseManager,
            TrustedAppsCollection trustedAppsCollection,
            ISQLCodeSettings sqlCodeSettings,
            IAboutSheetConfig aboutSheetConfig,
            ISyncRunner syncRunner) : base(excelAccessor,
            moduleNotificationSender, credentialsResolutionStrategy,
            unityContainer, licenseManager, trustedAppsCollection,
            sqlCodeSettings, aboutSheetConfig, syncRunner)
        {
            // Captured once; ShouldCheckWorkbook compares every later reading against this value.
            hwndFilter = excelAccessor.Eval(a => a.Hwnd);
            this.excelAccessor = excelAccessor;
        }

        protected override IEnumerable<ProjectWithScripting> FilterVisibleWorkbooks(Dictionary<string, WorkbookApplicationProject> workbookProjects)
        {
            // Null when no workbook is active; no dictionary key matches null, so the result is
            // then empty.
            var activeWorkbook = excelAccessor.Eval(a => a.ActiveWorkbook?.FullName);
            // Keeps at most one project, e.g. with "C:\a.xlsx" active only the entry under that
            // full name; ToArray runs the query immediately, so Excel is read once per call.
            return workbookProjects.Where(w => w.Key == activeWorkbook).Select(kvp => kvp.Value).ToArray();
        }

        protected override IDataStore WrapDataStore(WorkbookDataStore workbookDataStore)
        {
            // The store name comes from the store's Rid for an empty path, and "IDEX" is passed as
            // a fixed tag.
            var syncedDataStore = new SyncedDataStore(workbookDataStore, workbookDataStore.GetRid("").StoreName, "IDEX");
            // Tracked here so Dispose releases the wrapper along with this container.
            disposables.Add(syncedDataStore);
            return syncedDataStore;
        }

        public void Dispose()
        {
            // Disposes wrappers in the order they were created; the list is left as it is
            // afterwards.
            disposables.ForEach(d => d.Dispose());
        }

        protected override bool ShouldCheckWorkbook()
        {
            return excelAccessor.Eval(a => a.Hwnd) == hwndFilter;
        }
    }
}
