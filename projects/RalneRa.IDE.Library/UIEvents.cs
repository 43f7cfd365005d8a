using RalneRa.ProjectSystem;

namespace RalneRa.Tools
{
    public static class UIEvents
    {
        public static readonly Event<ItemLineData> RequestFocusLineEvent = new Event<ItemLineData>("RequestFocusLine");
    }
}
