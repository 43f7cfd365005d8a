// Stand-in for the MSForms interop assembly Microsoft.Vbe.Interop.Forms (ActiveX controls on sheets; Office is not
// available here): the command button and its Click event, as the code type-tests and subscribes to them.
namespace Microsoft.Vbe.Interop.Forms
{
    public delegate void CommandButtonEvents_ClickEventHandler();

    public interface CommandButtonEvents_Event
    {
        event CommandButtonEvents_ClickEventHandler Click;
    }

    public interface CommandButton : CommandButtonEvents_Event
    {
    }
}
