using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public class TabularCursor : SQLiteVirtualTableCursor
    {
        private ITabularRow[] rows = new ITabularRow[0];
        private int index;

        public TabularCursor(TabularVirtualTable table) : base(table)
        {
        }

        public void Init(IEnumerable<ITabularRow> rows)
        {
            this.rows = rows.ToArray();
            index = 0;
        }

        public bool IsEnd => index >= rows.Length;

        public ITabularRow CurrentRow => rows[index];

        public void MoveNext()
        {
            index++;
        }
    }
}
