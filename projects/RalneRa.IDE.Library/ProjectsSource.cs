using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;

namespace RalneRa.IDE.Library
{
    /// <summary>The IDE's project containers (the machine's and the workbooks') and the active project, where new scripts go.</summary>
    public class ProjectsSource
    {
        private readonly ExtensionProjectsContainer extensionProjectsContainer;
        private readonly WorkbookProjectsContainer workbookProjectsContainer;
        private ProjectWithScripting selectedProject;

        public ProjectsSource(ExtensionProjectsContainer extensionProjectsContainer, WorkbookProjectsContainer workbookProjectsContainer, IExcelAccessor excelAccessor)
        {
            this.extensionProjectsContainer = extensionProjectsContainer;
            this.workbookProjectsContainer = workbookProjectsContainer;
        }

        public event EventHandler SelectedProjectChanged;

        public IEnumerable<ProjectsContainer> Containers => new ProjectsContainer[] { extensionProjectsContainer, workbookProjectsContainer };

        public ProjectWithScripting SelectedProject
        {
            get => selectedProject;
            set
            {
                selectedProject = value;
                SelectedProjectChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable<ProjectWithScripting> GetAllProjects() => Containers.SelectMany(c => c.Projects);

        public ProjectWithScripting GetOrChooseSelectedProject() => SelectedProject ?? (SelectedProject = ChooseDefaultProject());

        /// <summary>With no active project, new scripts go to a workbook's project, else to the first project of the machine.</summary>
        protected virtual ProjectWithScripting ChooseDefaultProject() => workbookProjectsContainer.Projects.FirstOrDefault() ?? extensionProjectsContainer.Projects.FirstOrDefault();
    }
}
