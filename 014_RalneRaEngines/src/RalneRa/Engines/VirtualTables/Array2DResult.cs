/*
 * Exposes a two-dimensional object array as tabular result data, with rows counted on the first
 * dimension and cells read at offsets from each dimension's lower bound.
 */
using System;
using System.Data.SQLite;
using RalneRa.Data;

namespace RalneRa.Engines
{
    /// <summary>
    /// Represents a 2-dimensional array like result
    /// </summary>
    class Array2DResult : TVFBase.TabularResult
    {
        int _lboundRow;
        int _lboundCol;
        public object[,] Values { get; set; }

        public override object this[int row, int col]
        {
            get
            {
                // Only the column is checked here; the message gives its one-based number.
                if (col >= Values.GetLength(1))
                    throw new ArgumentException($"Attempted to read column {col + 1} which is not present in the return data of {Source}");
                return Values[_lboundRow + row, _lboundCol + col];
            }
        }

        protected override void DoInitializeData(object data)
        {
            try
            {
                Values = (object[,])data;
                // Storing the lower bounds lets arrays that do not start at zero work: with bounds
                // 1 and 1, cell [0,0] reads Values[1,1].
                _lboundRow = Values.GetLowerBound(0);
                _lboundCol = Values.GetLowerBound(1);
                ItemCount = Values.GetLength(0);
            }
            catch (Exception ex)
            {
                // A failed cast is rethrown with the source, the actual type and the original
                // exception.
                throw new Exception($"Error while reading results of VBA function '{Source}'. Expected type: object [,], ActualType: {data.GetType().Name}",
                    ex);
            }
        }
    }
}
