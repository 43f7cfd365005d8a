using System;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem
{
    public abstract class ProjectsContainer
    {
        public event EventHandler ProjectsListChanged;

        public abstract IEnumerable<ProjectWithScripting> Projects { get; }

        public void Delete(ProjectWithScripting project) => DoDelete(project);

        protected abstract void DoDelete(ProjectWithScripting project);

        public abstract void Rename(ProjectWithScripting project, string newName);

        protected void OnProjectsListChanged() => ProjectsListChanged?.Invoke(this, EventArgs.Empty);
    }
}
