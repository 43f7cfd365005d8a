/*
 * Pairs a table name with its selected sheet areas, stored as given.
 */
using System.Collections.Generic;

namespace RalneRa.Tools.Excel
{
    public class TableSelection
    {
        public TableSelection(string table, IEnumerable<SheetArea> areas)
        {
            Table = table;
            Areas = areas;
        }

        public string Table { get; }

        public IEnumerable<SheetArea> Areas { get; }
    }
}
