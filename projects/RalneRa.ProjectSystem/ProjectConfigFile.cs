using System;
using RalneRa.Apps;
using RalneRa.Apps.Contract;

namespace RalneRa.ProjectSystem
{
    public class ProjectConfigFile : CodeFile
    {
        public ProjectConfigFile(IProject project, string path) : base(project, path)
        {
        }

        protected override Commenter Commenter => CSharpCommenter.Instance;

        public ProjectConfiguration GetConfiguration(bool fromSavedContents = true)
        {
            return ProjectConfiguration.FromJsonString(fromSavedContents ? OriginalContents : Contents);
        }

        public void UpdateConfiguration(Action<ProjectConfiguration> update)
        {
            var configuration = GetConfiguration(false);
            update(configuration);
            Contents = configuration.ToJsonString();
            Save();
        }
    }

    internal class ProjectConfigFileLoader : IFileTypeHandler
    {
        private readonly IProject project;

        public ProjectConfigFileLoader(IProject project)
        {
            this.project = project;
        }

        public bool IsApplicable(string path, IDataStore store) => path == ProjectConfiguration.ConfigFileName;

        public ProjectItem Load(string path, IDataStore store)
        {
            var item = new ProjectConfigFile(project, path);
            item.ResetContent(store.ReadAsString(path));
            return item;
        }

        public void Save(ProjectItem item, IDataStore store) => store.Save(item.Path, ((ProjectConfigFile)item).Contents);

        public void Refresh(ProjectItem item, IDataStore store) => ((ProjectConfigFile)item).ResetContent(store.ReadAsString(item.Path));
    }
}
