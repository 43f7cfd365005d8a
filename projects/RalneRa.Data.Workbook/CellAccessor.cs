using RalneRa.Tools.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace RalneRa.Data
{
    public class CellAccessor
    {
        private readonly CellsAccessor cells;
        private readonly int rowOffset;
        private readonly int columnOffset;

        public CellAccessor(CellsAccessor cells, int rowOffset, int columnOffset)
        {
            this.cells = cells;
            this.rowOffset = rowOffset;
            this.columnOffset = columnOffset;
        }

        public int Row => cells.StartRow + rowOffset;
        public int Column => cells.StartColumn + columnOffset;
        public string ColumnName => ExcelHelpers.GetColumnName(Column);

        public object Value
        {
            get => cells[rowOffset, columnOffset];
            set => cells[rowOffset, columnOffset] = value;
        }

        public Range GetRange() => cells.Range.Cells[rowOffset + 1, columnOffset + 1];

        public CellsAccessor GetRangeAccessor() => cells;
    }
}
