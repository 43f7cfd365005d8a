using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace RalneRa.Data
{
    public class CellsAccessor : IEnumerable<CellAccessor>
    {
        private readonly Range range;
        private readonly object[,] values;
        private readonly AddressInfo address;

        public CellsAccessor(Range range)
        {
            this.range = range;
            this.values = range.GetData();
            this.address = range.GetAddressInfo();
        }

        public string SheetName => address.SheetName;

        internal Range Range => range;
        internal int StartRow => address.StartRow.Value;
        internal int StartColumn => address.StartColIndex.Value;

        internal object this[int row, int column]
        {
            get => values[values.GetLowerBound(0) + row, values.GetLowerBound(1) + column];
            set => values[values.GetLowerBound(0) + row, values.GetLowerBound(1) + column] = value;
        }

        public void Commit()
        {
            range.Value = values;
        }

        public IEnumerator<CellAccessor> GetEnumerator() =>
            Enumerable.Range(0, values.GetLength(0))
                .SelectMany(r => Enumerable.Range(0, values.GetLength(1)).Select(c => new CellAccessor(this, r, c)))
                .GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
