// Part of the in-memory Excel stand-in (Excel is not available here): a worksheet, i.e. its cells (values and formulas),
// cell formats, tables and selection. Inserting and deleting cells shifts the cells and tables beside them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    public class InMemoryWorksheet : Worksheet
    {
        internal static readonly Area Whole = new Area(1, 1, Area.MaxRows, Area.MaxColumns);

        private Dictionary<(int Row, int Column), Cell> cells = new Dictionary<(int Row, int Column), Cell>();
        private readonly List<(Area Area, string Key, object Value)> formats = new List<(Area Area, string Key, object Value)>();
        private InMemoryRange selection;

        internal InMemoryWorksheet(InMemoryWorkbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            selection = new InMemoryRange(this, new[] { Area.Cell(1, 1) });
        }

        internal InMemoryWorkbook Workbook { get; }
        internal List<InMemoryListObject> Tables { get; } = new List<InMemoryListObject>();
        internal InMemoryRange Selection => selection;

        public Application Application => Workbook.Application;
        public dynamic Parent => Workbook;
        public string Name { get; set; }
        public RangeIndexer Range => new SheetRange(this);
        public Range Cells => new InMemoryRange(this, new[] { Whole });
        public Range Rows => new InMemoryRange(this, new[] { Whole }, InMemoryRange.Kind.Rows);
        public Range Columns => new InMemoryRange(this, new[] { Whole }, InMemoryRange.Kind.Columns);
        public ListObjects ListObjects => new InMemoryListObjects(this);
        public Shapes Shapes => new InMemoryShapes();

        public Range UsedRange
        {
            get
            {
                var used = cells.Keys.Concat(Tables.SelectMany(t => new[] { (t.Area.Top, t.Area.Left), (t.Area.Bottom, t.Area.Right) })).ToArray();
                return used.Length == 0
                    ? new InMemoryRange(this, new[] { Area.Cell(1, 1) })
                    : new InMemoryRange(this, new[] { new Area(used.Min(c => c.Item1), used.Min(c => c.Item2), used.Max(c => c.Item1), used.Max(c => c.Item2)) });
            }
        }

        public Range get_Range(object Cell1, object Cell2 = null)
        {
            var first = ToRange(Cell1);
            if (Cell2 == null || Cell2 is System.Reflection.Missing)
            {
                return first;
            }
            var second = ToRange(Cell2);
            var a = first.AreaList[0];
            var b = second.AreaList[0];
            return new InMemoryRange(this, new[] { new Area(Math.Min(a.Top, b.Top), Math.Min(a.Left, b.Left), Math.Max(a.Bottom, b.Bottom), Math.Max(a.Right, b.Right)) });
        }

        private InMemoryRange ToRange(object cell)
        {
            return cell is InMemoryRange range ? range
                : cell is string address ? new InMemoryRange(this, Area.ParseList(address))
                : throw Area.BadReference(Convert.ToString(cell));
        }

        public dynamic OLEObjects(object Index = null)
        {
            return Index == null || Index is System.Reflection.Missing ? new InMemoryOLEObjects() : throw InMemoryWorkbooks.BadIndex();
        }

        public dynamic PivotTables(object Index = null)
        {
            return Index == null || Index is System.Reflection.Missing ? new ArrayList() : throw InMemoryWorkbooks.BadIndex();
        }

        public void Activate()
        {
            Workbook.MakeActive();
            Workbook.ActivateSheet(this);
        }

        public void Select(object Replace = null)
        {
            Activate();
        }

        internal void Select(InMemoryRange range)
        {
            if (Workbook.ActiveWorksheet != this || Workbook.Application.ActiveWorkbook != Workbook)
            {
                throw new System.Runtime.InteropServices.COMException("Select method of Range class failed", unchecked((int)0x800A03EC));
            }
            selection = range;
            Workbook.OnSheetSelectionChange(this, range);
        }

        internal Cell GetCell(int row, int column)
        {
            return cells.TryGetValue((row, column), out var cell) ? cell : null;
        }

        internal IEnumerable<KeyValuePair<(int Row, int Column), Cell>> CellsIn(Area area)
        {
            return area.Cells <= cells.Count
                ? Enumerable.Range(area.Top, area.Rows).SelectMany(r => Enumerable.Range(area.Left, area.Columns).Select(c => (r, c)))
                    .Where(cells.ContainsKey).Select(k => new KeyValuePair<(int Row, int Column), Cell>(k, cells[k]))
                : cells.Where(c => area.Contains(c.Key.Row, c.Key.Column)).OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column).ToList();
        }

        internal void SetCell(int row, int column, Cell cell)
        {
            if (cell == null)
            {
                cells.Remove((row, column));
            }
            else
            {
                cells[(row, column)] = cell;
            }
        }

        internal void Clear(Area area)
        {
            foreach (var key in CellsIn(area).Select(c => c.Key).ToList())
            {
                cells.Remove(key);
            }
        }

        internal object GetFormat(int row, int column, string key)
        {
            for (int i = formats.Count - 1; i >= 0; i--)
            {
                if (formats[i].Key == key && formats[i].Area.Contains(row, column))
                {
                    return formats[i].Value;
                }
            }
            return null;
        }

        internal void SetFormat(Area area, string key, object value)
        {
            formats.Add((area, key, value));
        }

        internal void ClearFormats(Area area)
        {
            foreach (var key in formats.Select(f => f.Key).Distinct().ToList())
            {
                formats.Add((area, key, null));
            }
        }

        internal void Changed(InMemoryRange target)
        {
            Events.Raise(Change, h => h(target));
            Workbook.OnSheetChange(this, target);
        }

        internal void AutoExpandTables(Area written)
        {
            foreach (var table in Tables)
            {
                table.OnWritten(written);
            }
        }

        internal void Shift(Area area, bool insert, bool down)
        {
            int rows = insert ? area.Rows : -area.Rows, columns = insert ? area.Columns : -area.Columns;
            if (!insert)
            {
                Clear(area);
            }
            var moved = new Dictionary<(int Row, int Column), Cell>();
            foreach (var cell in cells)
            {
                var (row, column) = cell.Key;
                if (down && column >= area.Left && column <= area.Right && row >= (insert ? area.Top : area.Bottom + 1))
                {
                    row += rows;
                }
                else if (!down && row >= area.Top && row <= area.Bottom && column >= (insert ? area.Left : area.Right + 1))
                {
                    column += columns;
                }
                if (row <= Area.MaxRows && column <= Area.MaxColumns)
                {
                    moved[(row, column)] = cell.Value;
                }
            }
            cells = moved;
            foreach (var table in Tables.ToList())
            {
                table.OnShift(area, insert, down);
            }
        }

        internal void OnActivate() => Events.Raise(Activate_, h => h());
        internal void OnDeactivate() => Events.Raise(Deactivate, h => h());

        private event DocEvents_ActivateEventHandler Activate_;

        event DocEvents_ActivateEventHandler DocEvents_Event.Activate
        {
            add => Activate_ += value;
            remove => Activate_ -= value;
        }

        public event DocEvents_DeactivateEventHandler Deactivate;
        public event DocEvents_ChangeEventHandler Change;

        internal XElement ToXml()
        {
            return new XElement("sheet", new XAttribute("name", Name),
                cells.Select(c => new XElement("cell",
                    new XAttribute("row", c.Key.Row), new XAttribute("column", c.Key.Column),
                    c.Value.Formula != null ? new XAttribute("formula", c.Value.Formula) : null,
                    c.Value.Value == null ? null : new XAttribute("type", c.Value.Value.GetType().Name),
                    c.Value.Value == null ? null : Convert.ToString(c.Value.Value is DateTime d ? d.ToOADate() : c.Value.Value, CultureInfo.InvariantCulture))),
                formats.Where(f => f.Value == null || f.Value is string || f.Value is bool || f.Value is double || f.Value is int).Select(f => new XElement("format",
                    new XAttribute("area", f.Area.ToA1()), new XAttribute("key", f.Key),
                    f.Value == null ? null : new XAttribute("type", f.Value.GetType().Name),
                    Convert.ToString(f.Value, CultureInfo.InvariantCulture))),
                Tables.Select(t => t.ToXml()));
        }

        internal void FromXml(XElement xml)
        {
            foreach (var cell in xml.Elements("cell"))
            {
                cells[((int)cell.Attribute("row"), (int)cell.Attribute("column"))] =
                    new Cell(Parse((string)cell.Attribute("type"), cell.Value), (string)cell.Attribute("formula"));
            }
            foreach (var format in xml.Elements("format"))
            {
                formats.Add((Area.Parse((string)format.Attribute("area")), (string)format.Attribute("key"), Parse((string)format.Attribute("type"), format.Value)));
            }
            foreach (var table in xml.Elements("table"))
            {
                Tables.Add(InMemoryListObject.FromXml(this, table));
            }
        }

        private static object Parse(string type, string text)
        {
            switch (type)
            {
                case null: return null;
                case nameof(Double): return double.Parse(text, CultureInfo.InvariantCulture);
                case nameof(Int32): return int.Parse(text, CultureInfo.InvariantCulture);
                case nameof(Boolean): return bool.Parse(text);
                case nameof(DateTime): return DateTime.FromOADate(double.Parse(text, CultureInfo.InvariantCulture));
                default: return text;
            }
        }

        private class SheetRange : RangeIndexer
        {
            private readonly InMemoryWorksheet sheet;

            public SheetRange(InMemoryWorksheet sheet)
            {
                this.sheet = sheet;
            }

            public Range this[object Cell1, object Cell2 = null] => sheet.get_Range(Cell1, Cell2);
        }

        internal class Cell
        {
            public Cell(object value, string formula = null)
            {
                Value = value;
                Formula = formula;
            }

            public object Value { get; }
            public string Formula { get; }
        }
    }
}
