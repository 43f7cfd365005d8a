/*
 * Walks a rows-by-columns grid in row-major order from a starting cell, one step forward or
 * backward at a time, and stops at the first cell for which the supplied predicate returns true.
 * The position is kept as one linear index, so stepping past the last column wraps onto the next
 * row, and stepping before the first column wraps onto the previous row.
 */
using System;
using RalneRa.Data;

namespace RalneRa.Connectors.UI.Diff
{
    class Array2DNavigator
    {
        private readonly int rows;
        private readonly int columns;
        private int pos;
        private readonly Func<int, int, bool> action;

        public Array2DNavigator(int rows, int columns, int startingRow, int startingCol, Func<int, int, bool> action)
        {
            this.rows = rows;
            this.columns = columns;
            // Example: with 4 columns, start (1,2) gives pos 6; Next then tests (1,3) at 7, then
            // (2,0) at 8.
            this.pos = startingRow * columns + startingCol;
            this.action = action;
        }

        public bool Next()
        {
            return Navigate(x => x + 1);
        }

        public bool Previous()
        {
            return Navigate(x => x - 1);
        }

        private bool Navigate(Func<int, int> posAdjustment)
        {
            // The step happens before the first test, so the current cell itself is never
            // re-checked.
            pos = posAdjustment(pos);

            int end = rows * columns;
            while (pos >= 0 && pos < end)
            {
                int i = pos / columns;
                int j = pos % columns;

                if (action(i, j))
                {
                    return true;
                }

                pos = posAdjustment(pos);
            }
            // Reached either end of the grid with no matching cell.
            return false;
        }
    }
}
