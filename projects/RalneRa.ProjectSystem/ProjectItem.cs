using System.ComponentModel;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem
{
    public class ProjectItem : INotifyPropertyChanged
    {
        private string path;

        public ProjectItem(IProject project, string path)
        {
            Project = project;
            this.path = path;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IProject Project { get; }

        public string Path
        {
            get => path;
            set
            {
                path = value;
                OnPropertyChanged(nameof(Path));
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Name => Project.PathResolver.GetFileNameWithoutExtension(Path);

        public string NameWithExtension => Project.PathResolver.GetName(Path);

        public string Extension => System.IO.Path.GetExtension(Path).TrimStart('.');

        /// <summary>The project's own build output (under bin), which the code explorer does not list.</summary>
        public bool IsInternal => Project.PathResolver.IsDescendantOf(Path, "bin");

        internal virtual Task PrepareForProjectBuildAsync() => Task.CompletedTask;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected internal virtual void OnDeleted()
        {
        }

        protected internal virtual void OnMoved(string oldPath, string newPath)
        {
        }

        protected internal virtual void OnSaving()
        {
        }

        protected internal virtual void OnSaved()
        {
        }
    }
}
