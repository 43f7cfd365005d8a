using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using NLog;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Engines;
using RalneRa.FileSystem;
using RalneRa.Runtime.Client;
using Torbenex.Client;
using Unity;

namespace RalneRa.ProjectSystem.Excel
{
    /// <summary>
    /// The projects kept in the workbooks open in Excel, one per workbook: a workbook's project is the folder of its data store
    /// that holds a project.config. Workbooks are picked up when Excel activates them and dropped when they close.
    /// </summary>
    public abstract class WorkbookProjectsContainer : ProjectsContainer
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        private readonly Dictionary<WorkbookApplicationProject, RelativeDataStore> projects = new Dictionary<WorkbookApplicationProject, RelativeDataStore>();
        private readonly IExcelAccessor excelAccessor;
        private readonly IRuntimeClientAPI runtimeApi;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly IUnityContainer unityContainer;
        private readonly ILicenseManager licenseManager;
        private readonly TrustedAppsCollection trustedAppsCollection;
        private readonly ISQLCodeSettings sqlCodeSettings;
        private readonly IAboutSheetConfig aboutSheetConfig;
        private readonly ISyncRunner syncRunner;

        protected WorkbookProjectsContainer(IExcelAccessor excelAccessor, IRuntimeClientAPI runtimeApi, ICredentialsResolutionStrategy credentialsResolutionStrategy,
            IUnityContainer unityContainer, ILicenseManager licenseManager, TrustedAppsCollection trustedAppsCollection, ISQLCodeSettings sqlCodeSettings,
            IAboutSheetConfig aboutSheetConfig, ISyncRunner syncRunner)
        {
            this.excelAccessor = excelAccessor;
            this.runtimeApi = runtimeApi;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.unityContainer = unityContainer;
            this.licenseManager = licenseManager;
            this.trustedAppsCollection = trustedAppsCollection;
            this.sqlCodeSettings = sqlCodeSettings;
            this.aboutSheetConfig = aboutSheetConfig;
            this.syncRunner = syncRunner;
        }

        public override IEnumerable<ProjectWithScripting> Projects => FilterVisibleWorkbooks(projects.Keys.ToDictionary(p => p.WorkbookAccessor.Eval(w => w.FullName)));

        public void Initialize()
        {
            excelAccessor.Run(app =>
            {
                foreach (Workbook workbook in app.Workbooks)
                    Load(workbook);
                app.WorkbookActivate += workbook =>
                {
                    if (ShouldCheckWorkbook())
                    {
                        Load(workbook);
                        OnProjectsListChanged();
                    }
                };
                app.WorkbookBeforeSave += (Workbook workbook, bool saveAsUI, ref bool cancel) =>
                {
                    if (projects.Keys.Any(p => p.WorkbookAccessor.Workbook == workbook))
                        AddAboutSheet(workbook);
                };
                app.WorkbookBeforeClose += (Workbook workbook, ref bool cancel) =>
                {
                    foreach (var project in projects.Keys.Where(p => p.WorkbookAccessor.Workbook == workbook).ToList())
                    {
                        projects.Remove(project);
                        project.Dispose();
                        OnProjectsListChanged();
                    }
                };
            });
        }

        protected virtual IEnumerable<ProjectWithScripting> FilterVisibleWorkbooks(Dictionary<string, WorkbookApplicationProject> workbookProjects) => workbookProjects.Values;

        protected virtual IDataStore WrapDataStore(WorkbookDataStore workbookDataStore) => workbookDataStore;

        protected virtual bool ShouldCheckWorkbook() => true;

        private bool Load(Workbook workbook)
        {
            if (projects.Keys.Any(p => p.WorkbookAccessor.Workbook == workbook))
                return false;
            var workbookStore = new WorkbookDataStore(new SimpleWorkbookAccessor(workbook, syncRunner));
            var folder = workbookStore.GetFolders("").FirstOrDefault(f => workbookStore.FileExists(workbookStore.PathResolver.CombinePath(f, ProjectConfiguration.ConfigFileName)));
            if (folder == null)
                return false;
            try
            {
                Add(workbook, workbookStore, folder).Initialize();
                return true;
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to load the project of workbook " + workbook.Name);
                return false;
            }
        }

        private WorkbookApplicationProject Add(Workbook workbook, WorkbookDataStore workbookStore, string folder)
        {
            var store = new RelativeDataStore(WrapDataStore(workbookStore), folder);
            var project = new WorkbookApplicationProject(store, workbookStore.PathResolver.GetName(folder), new SimpleWorkbookAccessor(workbook, syncRunner), runtimeApi,
                trustedAppsCollection, licenseManager, credentialsResolutionStrategy, syncRunner, unityContainer, sqlCodeSettings);
            projects.Add(project, store);
            return project;
        }

        /// <summary>Creates the project of the active workbook.</summary>
        public ProjectWithScripting CreateProject(string name, Language language)
        {
            var workbook = excelAccessor.Eval(a => a.ActiveWorkbook) ?? throw new InvalidOperationException("Open a workbook to create a workbook project in it.");
            if (projects.Keys.Any(p => p.WorkbookAccessor.Workbook == workbook))
                throw new InvalidOperationException("The active workbook already holds a project.");
            var project = Add(workbook, new WorkbookDataStore(new SimpleWorkbookAccessor(workbook, syncRunner)), name);
            project.Initialize(true, language);
            project.CreateApplicationFile();
            excelAccessor.Run(_ => AddAboutSheet(workbook));
            OnProjectsListChanged();
            return project;
        }

        /// <summary>Adds the About sheet, once, to a workbook whose project is created or saved, when the settings ask for it.</summary>
        private void AddAboutSheet(Workbook workbook)
        {
            if (!aboutSheetConfig.AutoGenerateAboutSheet || workbook.Worksheets.Cast<Worksheet>().Any(s => s.Name == "About"))
                return;
            var active = workbook.ActiveSheet;
            Worksheet sheet = workbook.Worksheets.Add(After: workbook.Worksheets.Cast<Worksheet>().Last());
            sheet.Name = "About";
            sheet.get_Range("A1", "A3").Value = new object[,]
            {
                { "About this workbook" },
                { "RalneRa is an Excel add-in platform: it runs apps written in .NET inside Excel, with their own functions, commands and data connections." },
                { "This workbook holds a RalneRa app, which runs only where the RalneRa add-in is installed in Excel." }
            };
            active.Activate();
        }

        protected override void DoDelete(ProjectWithScripting project)
        {
            projects.Remove((WorkbookApplicationProject)project);
            project.Delete();
            OnProjectsListChanged();
        }

        public override void Rename(ProjectWithScripting project, string newName)
        {
            var store = projects[(WorkbookApplicationProject)project];
            store.RebaseTo(project.PathResolver.ChangeFolderName(store.BasePath, newName));
            project.Name = newName;
        }
    }
}
