/*
 * Maps column values to row numbers for equality and range lookups. Each bound's flag chooses
 * whether that bound is inclusive or exclusive.
 */
using System.Collections.Generic;

namespace RalneRa.Data
{
    public interface IValuesIndex
    {
        /// <summary>
        /// noNullEquality defaults to true when the caller omits it.
        /// </summary>
        IEnumerable<int> GetRowsForKey(object obj, bool noNullEquality = true);
        IEnumerable<int> GetRowsBetween(object lb, bool lbInclusive, object ub, bool ubInclusive);
        IEnumerable<int> GetRowsGT(object lb, bool orEqual);
        IEnumerable<int> GetRowsLT(object ub, bool orEqual);
        int NumberOfKeys { get; }
    }
}
