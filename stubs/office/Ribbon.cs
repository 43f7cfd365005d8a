// Stand-in for Office's core interop assembly "office" (Microsoft.Office.Core; Office is not available here):
// the COM ribbon interfaces Office hands to a ribbon-extensible add-in.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
        void ActivateTabQ(string ControlID, string Namespace);
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }
}
