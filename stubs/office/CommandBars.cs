// Stand-in for Office's core interop assembly "office" (Microsoft.Office.Core; Office is not available here):
// the command bars (Excel's context menus) and their controls, backed by InMemory/CommandBars.cs.
using System.Collections;
using stdole;

namespace Microsoft.Office.Core
{
    public interface CommandBars : IEnumerable
    {
        CommandBar this[object Index] { get; }
        CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null);
    }

    public interface CommandBar
    {
        CommandBarControls Controls { get; }
    }

    public interface CommandBarControls : IEnumerable
    {
        CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null);
    }

    public interface CommandBarControl
    {
        MsoControlType Type { get; }
        int Id { get; }
        string Tag { get; set; }
        string Caption { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        void Delete(object Temporary = null);
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface _CommandBarButtonEvents_Event
    {
        event _CommandBarButtonEvents_ClickEventHandler Click;
    }

    public interface CommandBarButton : CommandBarControl, _CommandBarButtonEvents_Event
    {
        int FaceId { get; set; }
        IPictureDisp Picture { get; set; }
        IPictureDisp Mask { get; set; }
    }

    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
    }
}
