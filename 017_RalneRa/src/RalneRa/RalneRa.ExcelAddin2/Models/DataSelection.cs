/*
 * Holds the selected areas of tables, looked up by table name.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Tools.Excel
{
    public class DataSelection
    {
        private Dictionary<string, TableSelection> tableSelections;

        public DataSelection(IEnumerable<TableSelection> areas)
        {
            // ToDictionary throws on a duplicate or null table name, and lookups compare names
            // case-sensitively.
            this.tableSelections = areas.ToDictionary(a => a.Table, a => a);
        }

        public IEnumerable<TableSelection> TableSelections => tableSelections.Values;

        public bool TryGetSelection(string table, out TableSelection selection)
        {
            return tableSelections.TryGetValue(table, out selection);
        }
    }
}
