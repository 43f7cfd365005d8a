/*
 * Gets shadow copies as strings for project items or DLLs, one at a time or several at once.
 */
namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface IShadowFileAccessor
    {
        string GetItemShadowCopy(ProjectItem projectItem);

        string GetItemShadowCopy(DllItem dllItem);

        string[] GetItemsShadowCopy(params ProjectItem[] projectItem);
    }
}
