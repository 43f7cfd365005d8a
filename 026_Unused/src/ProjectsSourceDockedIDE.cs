/*
 * Supplies the IDE's project list and keeps its selection tied to the workbook projects. Each
 * change to the workbook projects list selects the first workbook project, or clears a workbook
 * selection once the list is empty. When asked for a default project, it creates a new C# workbook
 * project only if Excel has an active workbook.
 */
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;
using System;
using System.Linq;

namespace RalneRa
{
    internal class ProjectsSourceDockedIDE : global::RalneRa.IDE.Library.ProjectsSource
    {
        private readonly WorkbookProjectsContainer workbookProjectsContainer;
        private readonly IExcelAccessor excelAccessor;

        public ProjectsSourceDockedIDE(
            ExtensionProjectsContainer extensionProjectsContainer, 
            WorkbookProjectsContainer workbookProjectsContainer,
            IExcelAccessor excelAccessor
        ) : base(extensionProjectsContainer, workbookProjectsContainer, excelAccessor)
        {
            // Uses the parameter, not the field, because the fields are assigned only below; the
            // handler subscribed next keeps later list changes in sync.
            UpdateSelected(workbookProjectsContainer);
            workbookProjectsContainer.ProjectsListChanged += (s, a) => UpdateSelected(workbookProjectsContainer);
            this.workbookProjectsContainer = workbookProjectsContainer;
            this.excelAccessor = excelAccessor;
        }

        private void UpdateSelected(WorkbookProjectsContainer workbookProjectsContainer)
        {
            if (workbookProjectsContainer.Projects.Any())
            {
                SelectedProject = workbookProjectsContainer.Projects.First();
            }
            else if (this.SelectedProject is WorkbookApplicationProject)
            {
                // A non-workbook project stays selected when the list empties; only a workbook
                // project selection is cleared.
                SelectedProject = null;
            }
        }
        protected override ProjectWithScripting ChooseDefaultProject()
        {
            if (excelAccessor.Eval(e=>e.ActiveWorkbook != null))
            {
                // Guid format "n" gives 32 hex digits without hyphens, so the first eight form a
                // name such as WorkbookApp-3f2a9c1d.
                return workbookProjectsContainer.CreateProject("WorkbookApp-" + Guid.NewGuid().ToString("n").Substring(0, 8), Language.CSharp);
            }
            return null;
        }
    }
}
