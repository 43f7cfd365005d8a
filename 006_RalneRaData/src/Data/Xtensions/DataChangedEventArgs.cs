/*
 * Event arguments carrying a single table reference, fixed at construction and read-only.
 */
using System;

namespace RalneRa.Data
{
    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs(ITabular table)
        {
            Table = table;
        }

        public ITabular Table { get; }
    }
}
