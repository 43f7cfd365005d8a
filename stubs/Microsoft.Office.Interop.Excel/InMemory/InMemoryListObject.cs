// Part of the in-memory Excel stand-in (Excel is not available here): tables (ListObjects). A table is an area of its
// sheet whose first row holds the column names; it grows when values are written right below it, rows are inserted in it
// or columns added to it, and moves with the cells when cells are inserted or deleted above or beside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    public class InMemoryListObjects : ListObjects
    {
        private readonly InMemoryWorksheet sheet;

        internal InMemoryListObjects(InMemoryWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public ListObject AddEx(XlListObjectSourceType SourceType = XlListObjectSourceType.xlSrcRange, object Source = null, object LinkSource = null,
            XlYesNoGuess XlListObjectHasHeaders = XlYesNoGuess.xlGuess, object Destination = null, object TableStyleName = null)
        {
            var source = Source as InMemoryRange ?? (InMemoryRange)sheet.get_Range(Source);
            var area = source.AreaList[0];
            if (sheet.Workbook.Tables.Any(t => t.Sheet == sheet && t.Area.Intersect(area) != null))
            {
                throw new COMException("A table cannot overlap another table.", unchecked((int)0x800A03EC));
            }
            var hasHeaders = XlListObjectHasHeaders == XlYesNoGuess.xlYes
                || (XlListObjectHasHeaders == XlYesNoGuess.xlGuess && area.Rows > 1
                    && Enumerable.Range(area.Left, area.Columns).All(c => sheet.GetCell(area.Top, c)?.Value is string));
            if (!hasHeaders)
            {
                sheet.Shift(new Area(area.Top, area.Left, area.Top, area.Right), true, true);
                area = new Area(area.Top, area.Left, area.Bottom + 1, area.Right);
            }
            var emptyBody = area.Rows == 1;
            if (emptyBody)
            {
                area = new Area(area.Top, area.Left, area.Top + 1, area.Right);
            }
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int column = area.Left; column <= area.Right; column++)
            {
                var header = Convert.ToString(sheet.GetCell(area.Top, column)?.Value);
                var name = string.IsNullOrEmpty(header) ? "Column" + (column - area.Left + 1) : header;
                for (int n = 2; !used.Add(name); n++)
                {
                    name = header + n;
                }
                sheet.SetCell(area.Top, column, new InMemoryWorksheet.Cell(name));
            }
            var table = new InMemoryListObject(sheet, sheet.Workbook.NextTableName(), area, emptyBody) { TableStyle = TableStyleName ?? "TableStyleMedium2" };
            sheet.Tables.Add(table);
            return table;
        }

        public IEnumerator GetEnumerator()
        {
            return sheet.Tables.ToList().GetEnumerator();
        }
    }

    public class InMemoryListObject : ListObject
    {
        private string name;

        internal InMemoryListObject(InMemoryWorksheet sheet, string name, Area area, bool emptyBody)
        {
            Sheet = sheet;
            this.name = name;
            Area = area;
            EmptyBody = emptyBody;
        }

        internal InMemoryWorksheet Sheet { get; }
        internal Area Area { get; private set; }

        internal bool EmptyBody { get; private set; }

        public Application Application => Sheet.Application;
        public dynamic Parent => Sheet;
        public dynamic TableStyle { get; set; }

        public string Name
        {
            get => name;
            set
            {
                if (Sheet.Workbook.Tables.Any(t => t != this && string.Equals(t.Name, value, StringComparison.OrdinalIgnoreCase))
                    || Sheet.Workbook.NameList.Any(n => string.Equals(n.Name, value, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new COMException($"The name '{value}' is already used.", unchecked((int)0x800A03EC));
                }
                name = value;
            }
        }

        public Range Range => new InMemoryRange(Sheet, new[] { Area });
        public Range DataBodyRange => EmptyBody ? null : Body;
        public Range InsertRowRange => EmptyBody ? Body : null;
        public ListColumns ListColumns => new InMemoryListColumns(this);
        public AutoFilter AutoFilter => new InMemoryAutoFilter();

        internal InMemoryRange Body => new InMemoryRange(Sheet, new[] { new Area(Area.Top + 1, Area.Left, Area.Bottom, Area.Right) });

        public void Delete()
        {
            Sheet.Tables.Remove(this);
            Sheet.Clear(Area);
            Sheet.Changed(Range as InMemoryRange);
        }

        internal void OnWritten(Area written)
        {
            if (written.Right < Area.Left || written.Left > Area.Right || written.Top < Area.Top + 1 || written.Top > Area.Bottom + 1)
            {
                return;
            }
            if (written.Bottom > Area.Bottom)
            {
                Area = new Area(Area.Top, Area.Left, written.Bottom, Area.Right);
            }
            EmptyBody = false;
        }

        internal void OnShift(Area shifted, bool insert, bool down)
        {
            bool across = down ? shifted.Right >= Area.Left && shifted.Left <= Area.Right : shifted.Bottom >= Area.Top && shifted.Top <= Area.Bottom;
            if (!across)
            {
                return;
            }
            int start = down ? Area.Top : Area.Left, end = down ? Area.Bottom : Area.Right;
            int from = down ? shifted.Top : shifted.Left, to = down ? shifted.Bottom : shifted.Right, size = to - from + 1;
            if (insert)
            {
                if (from <= start) Move(size, down);
                else if (from <= end) Grow(size, down);
            }
            else if (to < start)
            {
                Move(-size, down);
            }
            else if (from <= start && to >= end)
            {
                Sheet.Tables.Remove(this);
            }
            else if (from <= end)
            {
                Move(-Math.Max(start - from, 0), down);
                Grow(-(Math.Min(to, end) - Math.Max(from, start) + 1), down);
                if (down && Area.Rows == 1)
                {
                    Area = new Area(Area.Top, Area.Left, Area.Top + 1, Area.Right);
                    EmptyBody = true;
                }
            }
        }

        internal void Resize(Area area)
        {
            Area = area;
        }

        private void Move(int by, bool down)
        {
            Area = down ? Area.Offset(by, 0) : Area.Offset(0, by);
        }

        private void Grow(int by, bool down)
        {
            Area = down ? new Area(Area.Top, Area.Left, Area.Bottom + by, Area.Right) : new Area(Area.Top, Area.Left, Area.Bottom, Area.Right + by);
        }

        internal XElement ToXml()
        {
            return new XElement("table", new XAttribute("name", Name), new XAttribute("area", Area.ToA1()),
                new XAttribute("emptyBody", EmptyBody), new XAttribute("style", Convert.ToString(TableStyle)));
        }

        internal static InMemoryListObject FromXml(InMemoryWorksheet sheet, XElement xml)
        {
            return new InMemoryListObject(sheet, (string)xml.Attribute("name"), Area.Parse((string)xml.Attribute("area")), (bool)xml.Attribute("emptyBody"))
            {
                TableStyle = (string)xml.Attribute("style"),
            };
        }
    }

    public class InMemoryListColumns : ListColumns
    {
        private readonly InMemoryListObject table;

        internal InMemoryListColumns(InMemoryListObject table)
        {
            this.table = table;
        }

        private IEnumerable<InMemoryListColumn> All => Enumerable.Range(1, table.Area.Columns).Select(i => new InMemoryListColumn(table, i));

        public int Count => table.Area.Columns;

        public ListColumn this[object Index] => Index is string name
            ? All.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw InMemoryWorkbooks.BadIndex()
            : Index is int i && i >= 1 && i <= Count ? new InMemoryListColumn(table, i) : throw InMemoryWorkbooks.BadIndex();

        // inserts a column in the table at Position (at its end by default), shifting the table's cells to its right
        public ListColumn Add(object Position = null)
        {
            var index = Position is int i ? i : Count + 1;
            var area = table.Area;
            var column = area.Left + index - 1;
            table.Sheet.Shift(new Area(area.Top, column, area.Bottom, column), true, false);
            table.Resize(new Area(area.Top, area.Left, area.Bottom, area.Right + 1));
            var names = new HashSet<string>(All.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
            var name = Enumerable.Range(1, Count).Select(n => "Column" + n).First(n => !names.Contains(n));
            return new InMemoryListColumn(table, index) { Name = name };
        }

        public IEnumerator GetEnumerator()
        {
            return All.ToList().GetEnumerator();
        }
    }

    public class InMemoryListColumn : ListColumn
    {
        private readonly InMemoryListObject table;

        internal InMemoryListColumn(InMemoryListObject table, int index)
        {
            this.table = table;
            Index = index;
        }

        private int SheetColumn => table.Area.Left + Index - 1;

        internal int Index { get; }

        public string Name
        {
            get => Convert.ToString(table.Sheet.GetCell(table.Area.Top, SheetColumn)?.Value);
            set => table.Sheet.SetCell(table.Area.Top, SheetColumn, new InMemoryWorksheet.Cell(value));
        }

        public Range Range => new InMemoryRange(table.Sheet, new[] { new Area(table.Area.Top, SheetColumn, table.Area.Bottom, SheetColumn) });

        public Range DataBodyRange => table.EmptyBody ? null : new InMemoryRange(table.Sheet, new[] { new Area(table.Area.Top + 1, SheetColumn, table.Area.Bottom, SheetColumn) });

        // removes the column's cells from the table, shifting the table's cells to its right leftwards
        public void Delete() => table.Sheet.Shift(new Area(table.Area.Top, SheetColumn, table.Area.Bottom, SheetColumn), false, false);
    }

    public class InMemoryAutoFilter : AutoFilter
    {
        public void ShowAllData()
        {
        }
    }
}
