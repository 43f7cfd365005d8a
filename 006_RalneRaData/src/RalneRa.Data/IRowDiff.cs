/*
 * Pairs one row with the list of changes recorded for it. Used in ITabularDiff.UpdatedRows.
 */
using System.Collections.Generic;

namespace RalneRa.Data
{
    public interface IRowDiff
    {
        IReadOnlyList<RowChange> Changes { get; }
        ITabularRow Row { get; }
    }
}
