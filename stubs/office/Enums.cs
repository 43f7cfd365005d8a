// Stand-in for Office's core interop assembly "office" (Microsoft.Office.Core; Office is not available here):
// the enumerations the code names, with Office's values.
namespace Microsoft.Office.Core
{
    public enum MsoControlType
    {
        msoControlButton = 1,
        msoControlPopup = 10,
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
    }

    public enum CertificateDetail
    {
        certdetAvailable = 0,
    }
}
