/*
 * Immutable rectangle of cells given by its first row, first column and size; the constructor
 * stores the values without checking them.
 */
namespace RalneRa.Tools.Excel
{
    public class SheetArea
    {
        public SheetArea(int startRow, int startCol, int height, int width)
        {
            StartRow = startRow;
            StartCol = startCol;
            Height = height;
            Width = width;
        }

        public int StartRow { get; }

        public int StartCol { get; }

        public int Height { get; }

        public int Width { get; }
    }
}
