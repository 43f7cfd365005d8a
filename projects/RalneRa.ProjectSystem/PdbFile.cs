namespace RalneRa.ProjectSystem
{
    public class PdbFile : ProjectItem
    {
        public const string FileExtension = "pdb";

        public PdbFile(IProject project, string path) : base(project, path)
        {
        }
    }
}
