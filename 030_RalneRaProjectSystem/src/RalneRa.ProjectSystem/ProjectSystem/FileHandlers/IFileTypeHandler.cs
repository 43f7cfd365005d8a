/*
 * Loads, saves and refreshes project items of one file type in a data store; IsApplicable checks
 * whether a path fits this handler.
 */
using RalneRa.Tools;

namespace RalneRa.ProjectSystem
{
    public interface IFileTypeHandler 
	{
		ProjectItem Load(string path, Apps.Contract.IDataStore store);

        void Save(ProjectItem item, Apps.Contract.IDataStore store);

        bool IsApplicable(string path, Apps.Contract.IDataStore store);

        void Refresh(ProjectItem item, Apps.Contract.IDataStore store);
	}
}
