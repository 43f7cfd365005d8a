using System.Collections.Generic;
using RalneRa.ProjectSystem;
using RalneRa.Tools;

namespace RalneRa.IDE.Library
{
    /// <summary>Remembers the positions the editor was sent to (go to definition, errors) and goes back and forward through them.</summary>
    public class EditorPositionNavigationService
    {
        private readonly EventAggregator eventAggregator;
        private readonly List<ItemLineData> history = new List<ItemLineData>();
        private int current = -1;
        private bool navigating;

        public EditorPositionNavigationService(EventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            eventAggregator.Subscribe(UIEvents.RequestFocusLineEvent, position =>
            {
                if (navigating)
                    return;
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
            navigating = true;
            try
            {
                eventAggregator.Send(UIEvents.RequestFocusLineEvent, history[index]);
            }
            finally
            {
                navigating = false;
            }
        }
    }
}
