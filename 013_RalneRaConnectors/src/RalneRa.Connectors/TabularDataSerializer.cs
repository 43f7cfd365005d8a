/*
 * Flattens a table into one MessagePack array holding the column count, then the column names,
 * then every cell in row-major order, and rebuilds a table from such an array.
 */
using MessagePack;
using RalneRa.Data;
using System.Linq;

namespace RalneRa.Connectors
{
    public class TabularDataSerializer
    {
        public byte[] Serialize(ITabular tabular) => MessagePackSerializer.Serialize(
            new object[] { tabular.Columns.Count }.Concat(
                tabular.Columns.Select(c => (object)c.Name))
            .Concat(((object[,])tabular.To2DArrayPrimitive()).Cast<object>()).ToArray());

        public ITabular Deserialize(byte[] bytes)
        {
            object[] stuff = MessagePackSerializer.Deserialize<object[]>(bytes);
            int colCount = System.Convert.ToInt32(stuff[0]);
            string[] colNames = stuff.Skip(1).Take(colCount).Cast<string>().ToArray();
            object[] data = stuff.Skip(colCount + 1).ToArray();
            // The row count is the cell count divided by the column count, rounded up; for
            // example, 2 columns and 6 cells give 3 rows.
            object[,] grid = new object[(int)System.Math.Ceiling((decimal)data.Length / colCount), colCount];
            int cnt = 0;
            for (int r = 0; r < grid.GetLength(0); r++)
                for (int c = 0; c < grid.GetLength(1); c++)
                    grid[r, c] = data[cnt++];
            // Every column comes back typed as object, since the array carries only names and
            // values.
            return new TabularFrom2DArray("_", grid, colNames.ToDictionary(c => c, c=> typeof(object)));
        }
    }
}
