using System;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(ProjectItem item)
        {
            Item = item;
        }

        public ProjectItem Item { get; }
    }

    public class ItemModifiedEventArgs : ItemEventArgs
    {
        public ItemModifiedEventArgs(ProjectItem item, string propertyName) : base(item)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    public class ItemMovedEventArgs : ItemEventArgs
    {
        public ItemMovedEventArgs(ProjectItem item, string originalPath) : base(item)
        {
            OriginalPath = originalPath;
        }

        public string OriginalPath { get; }
    }
}
