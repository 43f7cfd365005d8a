/*
 * Sorted value index for one column type that maps each distinct key to the row numbers holding it
 * and answers equality and range queries. The constructor orders the supplied key-to-rows map with
 * a per-type comparer: ordinal for strings, default comparers for the listed primitives, and
 * string forms for anything else. It then keeps the keys in an array. Range queries use
 * BinarySearch over that array to find boundary positions, then walk the array and yield each
 * key's rows. Search arguments are first converted to the column type, so comparisons see keys and
 * arguments of the same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.Data
{
    class SingleTypeValuesIndex : IValuesIndex
    {
        /// <summary>
        /// Keys in ascending comparer order; positions returned by BinarySearch index into this
        /// array.
        /// </summary>
        readonly object[] _keysByIndex;

        static IComparer<object> unknownTypeComparer = new UnknownTypeComparer();

        static Dictionary<System.Type, IComparer<object>> comparers = new Dictionary<Type, IComparer<object>>()
        {
            {typeof(string),new ComparerWrapper<string>(StringComparer.Ordinal) },
            {typeof(int),new ComparerWrapper<int>(Comparer<int>.Default) },
            {typeof(long),new ComparerWrapper<long>(Comparer<long>.Default)},
            {typeof(float),new ComparerWrapper<float>(Comparer<float>.Default)},
            {typeof(double),new ComparerWrapper<double>(Comparer<double>.Default)},
            {typeof(decimal),new ComparerWrapper<decimal>(Comparer<decimal>.Default)},
            {typeof(bool),new ComparerWrapper<bool>(Comparer<bool>.Default)},
            {typeof(Guid),new ComparerWrapper<Guid>(Comparer<Guid>.Default)},
            {typeof(DateTime),new ComparerWrapper<DateTime>(Comparer<DateTime>.Default)},

        };

        readonly IDictionary<object, List<int>> _index = new Dictionary<object, List<int>>();
        private IComparer<object> comparer;


        private readonly ConcreteTypeConverter _converter;

        public SingleTypeValuesIndex( Type type, Dictionary<object, List<int>> index)
        {
            // Unlisted types compare by their ToString text, so for such types "10" sorts before
            // "9".
            if (!comparers.TryGetValue(type, out comparer))
            {
                comparer = unknownTypeComparer;
            }
            
            // This constructor throws ArgumentException if two keys compare equal, for example two
            // distinct objects with the same ToString text under the fallback comparer.
            _index = new SortedDictionary<object, List<int>>(index, comparer);

            // Copied into a hash dictionary for the lookups in GetRowsForKey, which use the keys'
            // own Equals and GetHashCode rather than the comparer.
            _index = _index.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            _keysByIndex = _index.Keys.ToArray();

            _converter = new ConcreteTypeConverter(type);
            Type = type;
        }

        public int NumberOfKeys => _index.Count;

        public Type Type { get; }

        /// <summary>
        /// Any exception from conversion is reported as false with a null result.
        /// </summary>
        public bool TryConvertSearchArgument(object arg, out object converted)
        {
            try
            {
                converted = _converter.ConvertValue(arg);
                return true;
            }
            catch
            {
                converted = null;
                return false;
            }
        }

        public IEnumerable<int> GetRowsBetween(object lb, bool lbInclusive, object ub, bool ubInclusive)
        {
            // If either bound is null, nothing is yielded.
            if (ub is not null && lb is not null)
            {
                
                // With keys [1,3,5,7], an exclusive lb of 3 and an exclusive ub of 7, indexLB is 2
                // and indexUB is 2, so only the rows of key 5 are yielded; if indexLB exceeds
                // indexUB, the loop yields nothing.
                var indexLB =BinarySearch.FindLowerBound(this._keysByIndex, _converter.ConvertValue(lb), 0,_index.Keys.Count()-1,lbInclusive, comparer);
                var indexUB =BinarySearch.FindUpperBound(_keysByIndex,_converter.ConvertValue(ub),0, _index.Keys.Count()-1, ubInclusive,comparer);
               
                if (indexLB != -1 && indexUB != -1)
                {
                    for (int i = indexLB; i <= indexUB; i++)
                    {
                        var key = this._keysByIndex[i];
                        var listOfRows = this._index[key];
                        foreach (var row in listOfRows)
                        {
                            yield return row;
                        }
                    }
                    
                }
 
            }
            
        }

        public IEnumerable<int> GetRowsForKey(object obj, bool noNullEquality = true)
        {
            // A null key never matches, so it yields no rows.
            if (obj is null)
            {
                return Enumerable.Empty<int>();
            }

            obj = _converter.ConvertValue(obj);

            // Exceptions from the lookup are swallowed and give an empty result; on a hit, the
            // index's own row list is returned.
            try
            {
                if (this._index.ContainsKey(obj))
                {
                    return this._index[obj];
                }
            }
            catch
            {
            }

            return Array.Empty<int>();
        }

        public IEnumerable<int> GetRowsGT(object lb, bool orEqual)
        {
            if (lb is not null)
            {
                
                lb = _converter.ConvertValue(lb);
                // With keys [1,3,5] and lb 3 not inclusive, the index is 2 and rows of 5 follow;
                // with lb 5 not inclusive, -1 ends the sequence.
                var indexLB =BinarySearch.FindLowerBound(this._keysByIndex,lb, 0,_index.Keys.Count-1,orEqual, comparer);
                if (indexLB == -1)
                {
                    yield break;
                }
                for (int i = indexLB; i < _index.Keys.Count(); i++)
                {
                    foreach (var row in _index[_keysByIndex[i]])
                    {
                        yield return row;
                    }
                }

            }

        }

        public IEnumerable<int> GetRowsLT(object ub, bool orEqual)
        {
             if (ub is not null)
             {
                 ub = _converter.ConvertValue(ub);
                 // With keys [1,3,5] and ub 3 inclusive, indexUB is 1, so rows of 1 and then 3 are
                 // yielded.
                 var indexUB =BinarySearch.FindUpperBound(_keysByIndex,ub,0, _index.Keys.Count()-1, orEqual, comparer);
                 if (indexUB == -1)
                 {
                     yield break;
                 }
                 for (int i = 0; i <= indexUB; i++)
                 {
                     var key = this._keysByIndex[i];
                     var listOfRows = this._index[key];
                     foreach (var row in listOfRows)
                     {
                         yield return row;
                     }
                 }
                    

             }
        }

        class UnknownTypeComparer : IComparer<object>
        {
            public int Compare(object x, object y)
            {
                // Compares text forms, so a null key would throw here.
                return Comparer<string>.Default.Compare(x.ToString(), y.ToString());
            }
        }

        class ComparerWrapper<T>:IComparer<object>
        {
            readonly IComparer<T> innerComparer;

            public ComparerWrapper(IComparer<T> innerComparer)
            {
                this.innerComparer = innerComparer;
            }
            public int Compare(object x, object y)
            {
                // The casts throw InvalidCastException for values not of type T, which is why
                // search arguments are converted first.
                return innerComparer.Compare((T)x, (T)y);
            }
        }
    }

    /// <summary>
    /// Recursive boundary searches over an ascending array, limited to positions from to to
    /// inclusive.
    /// </summary>
    class BinarySearch
    {
        /// <summary>
        /// Returns the smallest index whose element is greater than target, or also equal when
        /// fromInclusive, or -1 if none. For [1,3,5,7] and target 4: middle 1 (3) fails, so the
        /// search goes to 2..3; middle 2 (5) passes, then 2..2 returns 2.
        /// </summary>
        public static int FindLowerBound(object[] sortedObjects, object target, int from, int to, bool fromInclusive, IComparer<object> comparer)
        {
            if (to < from)
            {
                //not found
                return -1;
            }
            // Rounding down keeps middle below to when two positions remain, so from..middle
            // always shrinks.
            int middle = (to + from) / 2;
            if (IsGreaterThan(sortedObjects[middle], target, fromInclusive,comparer))
            {
                if (from == to)
                {
                    return from;
                }

                // Middle stays in the range because it may itself be the answer.
                return FindLowerBound(sortedObjects, target, from, middle, fromInclusive, comparer);

            }
            else
            {
                if (from == to)
                { 
                    //not found
                    return -1;
                }
                return FindLowerBound(sortedObjects, target, middle + 1, to, fromInclusive,comparer);

            }
        }
        /// <summary>
        /// Mirror of FindLowerBound: returns the largest index whose element is less than target,
        /// or also equal when toInclusive, or -1 if none.
        /// </summary>
        public static int FindUpperBound(object[] sortedObjects, object target, int from, int to, bool toInclusive, IComparer<object> comparer)
        {
            if (to < from)
            {
                //not found
                return -1;
            }
            // Rounding up matters here: for from 2 and to 3, middle is 3, so the range middle..to
            // shrinks; rounding down would recurse on 2..3 forever.
            int middle = (to + from+1) / 2;
            if (IsLessThan(sortedObjects[middle], target, toInclusive, comparer))
            {
                if (from == to)
                {
                    return from;
                }

                return FindUpperBound(sortedObjects, target, middle, to, toInclusive,comparer);

            }
            else
            {
                if (from == to)
                {
                    //not found
                    return -1;
                }
                return FindUpperBound(sortedObjects, target, from, middle-1, toInclusive, comparer);

            }
        }
        

        private static bool IsGreaterThan(object a, object b, bool orEqual, IComparer<object> comparer)
        {
            var result = comparer.Compare(a,b);
            // && binds tighter than ||, so equality counts only when orEqual is set.
            return (result>0) || orEqual && result==0;
        }
        private static bool IsLessThan(object a, object b, bool orEqual,IComparer<object> comparer)
        {
            var result = comparer.Compare(a,b);
            return (result<0) || orEqual && result==0;
        }
    }
}
