/*
 * Indexes an array of values by position. Values are grouped by runtime type into
 * SingleTypeValuesIndex sub-indices, each mapping a distinct value to the positions where it
 * occurs, and null positions are kept separately. A query tries to convert its argument for every
 * sub-index and merges the positions from the sub-indices that accept it. Only GetRowsBetween
 * sorts its merged result; the other queries return positions in sub-index order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Data
{
    public class ValuesIndex : IValuesIndex
    {
        IEnumerable<SingleTypeValuesIndex> subIndices;
        IEnumerable<int> nullValueLocations = Enumerable.Empty<int>();

        public Type[] GetDetectedTypes()
        {
            return subIndices.Select(si => si.Type).ToArray();
        }

        public ValuesIndex(object[] values)
        {
            var lst = new List<SingleTypeValuesIndex>();
            // Example: {1, "a", null, 1} gives an int group {1:[0,3]}, a string group {"a":[1]}
            // and null positions [2].
            foreach (var gr in values.Select((v, i) => new {v, i}).GroupBy(x => x.v?.GetType()))
            {
                if (gr.Key is null)
                {
                    //nulls
                    nullValueLocations = gr.Select(x => x.i).ToList();
                }
                else
                {
                    // Equal values share one key under the default equality of their type.
                    var dict = gr.GroupBy(x => x.v)
                        .ToDictionary(g => g.Key, g2 => g2.Select(x => x.i).ToList());
                    lst.Add(new SingleTypeValuesIndex(gr.Key, dict));
                }
            }

            subIndices = lst;
        }

        /// <summary>
        /// Every null position adds one to the total, rather than all nulls together counting as
        /// one key.
        /// </summary>
        public int NumberOfKeys => subIndices.Sum(s => s.NumberOfKeys) + nullValueLocations.Count();


        public IEnumerable<int> GetRowsBetween(object lb, bool lbInclusive, object ub, bool ubInclusive)
        {
            var lst = new List<int>();
            foreach (var subIndex in subIndices)
            {
                // A sub-index contributes rows only when both bounds convert to its type.
                if (subIndex.TryConvertSearchArgument(lb, out var convertedLb)
                    && subIndex.TryConvertSearchArgument(ub, out var convertedUb))
                {
                    lst.AddRange(subIndex.GetRowsBetween(convertedLb, lbInclusive, convertedUb, ubInclusive));
                }
            }

            return lst.OrderBy(x => x);
        }

        public IEnumerable<int> GetRowsForKey(object obj, bool noNullEquality = true)
        {
            if (obj == null)
            {
                // A null search matches the null positions only when noNullEquality is false.
                return noNullEquality ? Enumerable.Empty<int>() : nullValueLocations;
            }

            var lst = new List<int>();
            foreach (var subIndex in subIndices)
            {
                if (subIndex.TryConvertSearchArgument(obj, out var convertedObj))
                {
                    lst.AddRange(subIndex.GetRowsForKey(convertedObj, noNullEquality));
                }
            }

            return lst;
        }

        public IEnumerable<int> GetRowsGT(object lb, bool orEqual)
        {
            var lst = new List<int>();

            foreach (var subIndex in this.subIndices)
            {
                if (subIndex.TryConvertSearchArgument(lb, out var convertedLb))
                {
                    lst.AddRange(subIndex.GetRowsGT(convertedLb, orEqual));
                }
            }

            return lst;
        }

        public IEnumerable<int> GetRowsLT(object ub, bool orEqual)
        {
            var lst = new List<int>();
            foreach (var subIndex in subIndices)
            {
                if (subIndex.TryConvertSearchArgument(ub, out var convertedUb))
                {
                    lst.AddRange(subIndex.GetRowsLT(convertedUb, orEqual));
                }
            }

            return lst;
        }
    }
}
