using System.Collections.Generic;
using RalneRa.ProjectSystem;
using RalneRa.Tools;

namespace RalneRa.Services
{
    /// <summary>Where each document's caret was last put or asked for, so that an editor opened later starts there.</summary>
    public class DocumentPositionsRegistry
    {
        private readonly Dictionary<CodeFile, ItemLineData> positions = new Dictionary<CodeFile, ItemLineData>();

        public DocumentPositionsRegistry(EventAggregator eventAggregator)
        {
            eventAggregator.Subscribe(UIEvents.RequestFocusLineEvent, Remember);
            eventAggregator.Subscribe(UIEvents.EditorPositionChangedEvent, Remember);
        }

        private void Remember(ItemLineData position)
        {
            if (position.Item != null)
                positions[position.Item] = position;
        }

        public ItemLineData GetPosition(CodeFile file) => positions.TryGetValue(file, out var position) ? position : null;
    }
}
