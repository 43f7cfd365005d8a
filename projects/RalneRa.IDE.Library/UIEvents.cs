using RalneRa.ProjectSystem;

namespace RalneRa.Tools
{
    public static class UIEvents
    {
        public static readonly Event<ItemLineData> RequestFocusLineEvent = new Event<ItemLineData>("RequestFocusLine");

        /// <summary>Sent by an editor when its caret moved (line and column from 0).</summary>
        public static readonly Event<ItemLineData> EditorPositionChangedEvent = new Event<ItemLineData>("EditorPositionChanged");
    }
}
