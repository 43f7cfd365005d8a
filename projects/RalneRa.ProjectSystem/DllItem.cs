namespace RalneRa.ProjectSystem
{
    public class DllItem : ProjectItem
    {
        public const string FileExtension = "dll";

        public DllItem(IProject project, string path) : base(project, path)
        {
        }
    }
}
