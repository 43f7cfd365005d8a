using System;
using System.Collections.Generic;
using System.Globalization;

namespace RalneRa.Connectors.UI.Diff
{
    /// <summary>
    /// Sorts merge rows on one column's chosen values: values of one type by their own order, others by their text.
    /// </summary>
    public class MergeColumnComparer : IComparer<object>
    {
        private readonly Func<MergeRow, object> getValue;

        public MergeColumnComparer(Func<MergeRow, object> getValue)
        {
            this.getValue = getValue;
        }

        public int Compare(object x, object y)
        {
            var a = getValue((MergeRow)x);
            var b = getValue((MergeRow)y);
            if (a is IComparable comparable && b != null && a.GetType() == b.GetType())
                return comparable.CompareTo(b);
            return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }
}
