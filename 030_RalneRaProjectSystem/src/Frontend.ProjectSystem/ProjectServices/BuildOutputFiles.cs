/*
 * Groups the DLL, PDB and XML items of a build into one read-only holder whose values are set once
 * in the constructor.
 */
namespace RalneRa.ProjectSystem
{
    public class BuildOutputFiles
    {
        public BuildOutputFiles(DllItem dll, PdbFile pdb, XmlFile xml)
        {
            Dll = dll;
            Pdb = pdb;
            Xml = xml;
        }

        public DllItem Dll { get; }

        public PdbFile Pdb { get; }

        public XmlFile Xml { get; }
    }
}
