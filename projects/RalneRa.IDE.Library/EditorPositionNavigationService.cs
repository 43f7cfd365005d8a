using System;
using System.Collections.Generic;
using RalneRa.ProjectSystem;
using RalneRa.Tools;

namespace RalneRa.IDE.Library
{
    /// <summary>Remembers the places the editors' carets went (one entry per place, moves within a few lines update it) and
    /// goes back and forward through them.</summary>
    public class EditorPositionNavigationService
    {
        private const int PlaceLines = 10;
        private readonly EventAggregator eventAggregator;
        private readonly List<ItemLineData> history = new List<ItemLineData>();
        private int current = -1;

        public EditorPositionNavigationService(EventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            eventAggregator.Subscribe(UIEvents.EditorPositionChangedEvent, position =>
            {
                if (current >= 0 && history[current].Item == position.Item && Math.Abs(history[current].Line - position.Line) < PlaceLines)
                {
                    history[current] = position;
                    return;
                }
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(position);
                current = history.Count - 1;
            });
        }

        public void Back() => NavigateTo(current - 1);

        public void Foward() => NavigateTo(current + 1);

        private void NavigateTo(int index)
        {
            if (index < 0 || index >= history.Count)
                return;
            current = index;
            eventAggregator.Send(UIEvents.RequestFocusLineEvent, history[index]);
        }
    }
}
