// Part of the in-memory Excel stand-in (Excel is not available here): a range, i.e. one or more areas of a sheet,
// seen as cells, rows or columns. Values are kept as Excel keeps them (numbers as double, text, bool, dates); text that
// starts with "=" is a formula, evaluated when read (see Formulas.cs). Several cells read and write as 1-based object[,].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    public class InMemoryRange : Range
    {
        internal enum Kind { Cells, Rows, Columns }

        private const double ColumnWidthPoints = 48;
        private const double RowHeightPoints = 15;
        private readonly Kind kind;

        internal InMemoryRange(InMemoryWorksheet sheet, IEnumerable<Area> areas, Kind kind = Kind.Cells)
        {
            Sheet = sheet;
            AreaList = areas.ToList();
            this.kind = kind;
        }

        internal InMemoryWorksheet Sheet { get; }
        internal IReadOnlyList<Area> AreaList { get; }
        private Area First => AreaList[0];

        public Application Application => Sheet.Application;
        public dynamic Parent => Sheet;
        public Worksheet Worksheet => Sheet;
        public ListObject ListObject => Sheet.Tables.FirstOrDefault(t => t.Area.Contains(Row, Column));
        public Areas Areas => new InMemoryAreas(AreaList.Select(a => new InMemoryRange(Sheet, new[] { a })).ToList());
        public Range Cells => new InMemoryRange(Sheet, AreaList, Kind.Cells);
        public Range Rows => new InMemoryRange(Sheet, AreaList, Kind.Rows);
        public Range Columns => new InMemoryRange(Sheet, AreaList, Kind.Columns);
        public int Row => First.Top;
        public int Column => First.Left;

        public int Count => kind == Kind.Rows ? AreaList.Sum(a => a.Rows)
            : kind == Kind.Columns ? AreaList.Sum(a => a.Columns)
            : checked((int)AreaList.Sum(a => a.Cells));

        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get => At(RowIndex, ColumnIndex);
            set => At(RowIndex, ColumnIndex).Write((object)value, false);
        }

        private InMemoryRange At(object rowIndex, object columnIndex)
        {
            int index = Convert.ToInt32(rowIndex);
            bool noColumn = columnIndex == null || columnIndex is Missing;
            if (kind == Kind.Rows)
            {
                return new InMemoryRange(Sheet, new[] { new Area(First.Top + index - 1, First.Left, First.Top + index - 1, First.Right) }, Kind.Rows);
            }
            if (kind == Kind.Columns)
            {
                return new InMemoryRange(Sheet, new[] { new Area(First.Top, First.Left + index - 1, First.Bottom, First.Left + index - 1) }, Kind.Columns);
            }
            if (noColumn)
            {
                return new InMemoryRange(Sheet, new[] { Area.Cell(First.Top + (index - 1) / First.Columns, First.Left + (index - 1) % First.Columns) });
            }
            int column = columnIndex is string letters ? Area.ColumnIndex(letters) : Convert.ToInt32(columnIndex);
            return new InMemoryRange(Sheet, new[] { Area.Cell(First.Top + index - 1, First.Left + column - 1) });
        }

        public dynamic Value
        {
            get => Read(CellValue);
            set => Write((object)value, false);
        }

        internal object Value2 => Read((r, c) => CellValue(r, c) is DateTime date ? date.ToOADate() : CellValue(r, c));

        public dynamic Formula
        {
            get => Read(CellFormula);
            set => Write((object)value, true);
        }

        public dynamic get_Value(object RangeValueDataType = null)
        {
            return Value;
        }

        public void set_Value(object RangeValueDataType = null, object value = null)
        {
            Write(value, false);
        }

        public dynamic HasFormula
        {
            get
            {
                var formulas = AllCells().Select(c => Sheet.GetCell(c.Row, c.Column)?.Formula != null).Distinct().ToArray();
                return formulas.Length == 1 ? (object)formulas[0] : null;
            }
        }

        public dynamic NumberFormatLocal
        {
            get => GetFormat("NumberFormat") ?? "General";
            set => SetFormat("NumberFormat", (string)value);
        }

        public dynamic WrapText
        {
            get => GetFormat("WrapText") ?? false;
            set => SetFormat("WrapText", (bool)value);
        }

        public dynamic Left => (Column - 1) * ColumnWidthPoints;
        public dynamic Top => (Row - 1) * RowHeightPoints;
        public Validation Validation => new InMemoryValidation(this);
        public Interior Interior => new InMemoryInterior(this);

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            var prefix = External is bool external && external ? Area.QuoteSheetName($"[{Sheet.Workbook.Name}]{Sheet.Name}") + "!" : "";
            return string.Join(",", AreaList.Select(a => prefix + (ReferenceStyle == XlReferenceStyle.xlR1C1
                ? a.ToR1C1()
                : a.ToA1(!(RowAbsolute is bool rowAbsolute) || rowAbsolute, !(ColumnAbsolute is bool columnAbsolute) || columnAbsolute))));
        }

        public dynamic Insert(object Shift = null, object CopyOrigin = null)
        {
            Sheet.Shift(First, true, ShiftsVertically(Shift, (int)XlInsertShiftDirection.xlShiftDown));
            Sheet.Changed(this);
            return true;
        }

        public dynamic Delete(object Shift = null)
        {
            Sheet.Shift(First, false, ShiftsVertically(Shift, (int)XlDeleteShiftDirection.xlShiftUp));
            Sheet.Changed(this);
            return true;
        }

        private bool ShiftsVertically(object shift, int vertical)
        {
            return shift == null || shift is Missing
                ? kind == Kind.Rows || (kind != Kind.Columns && First.Columns >= First.Rows)
                : Convert.ToInt32(shift) == vertical;
        }

        public dynamic Select()
        {
            Sheet.Select(this);
            return true;
        }

        public dynamic Activate()
        {
            return Select();
        }

        public dynamic AutoFit()
        {
            return true;
        }

        public dynamic ClearFormats()
        {
            foreach (var area in AreaList)
            {
                Sheet.ClearFormats(area);
            }
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var area in AreaList)
            {
                if (kind == Kind.Rows)
                {
                    for (int row = area.Top; row <= area.Bottom; row++)
                        yield return new InMemoryRange(Sheet, new[] { new Area(row, area.Left, row, area.Right) }, Kind.Rows);
                }
                else if (kind == Kind.Columns)
                {
                    for (int column = area.Left; column <= area.Right; column++)
                        yield return new InMemoryRange(Sheet, new[] { new Area(area.Top, column, area.Bottom, column) }, Kind.Columns);
                }
                else
                {
                    for (int row = area.Top; row <= area.Bottom; row++)
                        for (int column = area.Left; column <= area.Right; column++)
                            yield return new InMemoryRange(Sheet, new[] { Area.Cell(row, column) });
                }
            }
        }

        internal object GetFormat(string key)
        {
            var values = (First.Cells <= 10000 ? AllCells().Take(10000) : new[] { (Row, Column) })
                .Select(c => Sheet.GetFormat(c.Item1, c.Item2, key)).Distinct().ToArray();
            return values.Length == 1 ? values[0] : null;
        }

        internal void SetFormat(string key, object value)
        {
            foreach (var area in AreaList)
            {
                Sheet.SetFormat(area, key, value);
            }
        }

        private IEnumerable<(int Row, int Column)> AllCells()
        {
            return AreaList.SelectMany(a => Enumerable.Range(a.Top, a.Rows).SelectMany(r => Enumerable.Range(a.Left, a.Columns).Select(c => (r, c))));
        }

        internal object CellValue(int row, int column)
        {
            var cell = Sheet.GetCell(row, column);
            return cell?.Formula != null ? Formulas.Evaluate(Sheet, row, column, cell.Formula) : cell?.Value;
        }

        private object CellFormula(int row, int column)
        {
            var cell = Sheet.GetCell(row, column);
            return cell?.Formula ?? Convert.ToString(cell?.Value is DateTime date ? date.ToOADate() : cell?.Value, CultureInfo.InvariantCulture);
        }

        private object Read(Func<int, int, object> read)
        {
            if (First.Rows == 1 && First.Columns == 1)
            {
                return read(Row, Column);
            }
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { First.Rows, First.Columns }, new[] { 1, 1 });
            for (int r = 1; r <= First.Rows; r++)
                for (int c = 1; c <= First.Columns; c++)
                    values[r, c] = read(First.Top + r - 1, First.Left + c - 1);
            return values;
        }

        internal void Write(object value, bool asFormula)
        {
            if (value is Array array && array.Rank == 2)
            {
                int rowBase = array.GetLowerBound(0), columnBase = array.GetLowerBound(1);
                for (int r = 0; r < First.Rows; r++)
                    for (int c = 0; c < First.Columns; c++)
                        WriteCell(First.Top + r, First.Left + c,
                            r < array.GetLength(0) && c < array.GetLength(1) ? array.GetValue(rowBase + r, columnBase + c) : Formulas.ErrorNA, asFormula);
            }
            else if (value is Array row && !(value is byte[]))
            {
                for (int c = 0; c < First.Columns; c++)
                    WriteCell(First.Top, First.Left + c, c < row.Length ? row.GetValue(row.GetLowerBound(0) + c) : Formulas.ErrorNA, asFormula);
            }
            else if (IsEmpty(value))
            {
                foreach (var area in AreaList)
                    Sheet.Clear(area);
            }
            else
            {
                foreach (var (r, c) in AllCells())
                    WriteCell(r, c, value, asFormula);
            }
            foreach (var area in AreaList)
            {
                Sheet.AutoExpandTables(area);
            }
            Sheet.Changed(this);
        }

        private static bool IsEmpty(object value)
        {
            return value == null || value is Missing || value is DBNull || value as string == "";
        }

        private void WriteCell(int row, int column, object value, bool asFormula)
        {
            if (IsEmpty(value))
            {
                Sheet.SetCell(row, column, null);
            }
            else if (value is string text)
            {
                if (text.Length > 1 && text[0] == '=')
                    Sheet.SetCell(row, column, new InMemoryWorksheet.Cell(null, text));
                else if (Sheet.GetFormat(row, column, "NumberFormat") as string == "@")
                    Sheet.SetCell(row, column, new InMemoryWorksheet.Cell(text));
                else if (bool.TryParse(text, out var flag))
                    Sheet.SetCell(row, column, new InMemoryWorksheet.Cell(flag));
                else if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var number))
                    Sheet.SetCell(row, column, new InMemoryWorksheet.Cell(number));
                else
                    Sheet.SetCell(row, column, new InMemoryWorksheet.Cell(text));
            }
            else if (value is bool || value is DateTime || Formulas.IsError(value))
            {
                Sheet.SetCell(row, column, new InMemoryWorksheet.Cell(value));
            }
            else if (value is IConvertible convertible && convertible.GetTypeCode() >= TypeCode.SByte && convertible.GetTypeCode() <= TypeCode.Decimal)
            {
                Sheet.SetCell(row, column, new InMemoryWorksheet.Cell(Convert.ToDouble(value)));
            }
            else
            {
                throw new COMException("Type mismatch. (Exception from HRESULT: 0x80020005 (DISP_E_TYPEMISMATCH))", unchecked((int)0x80020005));
            }
        }
    }

    public class InMemoryAreas : Areas
    {
        private readonly List<InMemoryRange> areas;

        internal InMemoryAreas(List<InMemoryRange> areas)
        {
            this.areas = areas;
        }

        public IEnumerator GetEnumerator()
        {
            return areas.GetEnumerator();
        }
    }

    public class InMemoryInterior : Interior
    {
        private readonly InMemoryRange range;

        internal InMemoryInterior(InMemoryRange range)
        {
            this.range = range;
        }

        public dynamic Color
        {
            get => range.GetFormat("Color") ?? 16777215.0;
            set => range.SetFormat("Color", Convert.ToDouble(value));
        }
    }

    public class InMemoryValidation : Validation
    {
        private readonly InMemoryRange range;

        internal InMemoryValidation(InMemoryRange range)
        {
            this.range = range;
        }

        private Rule Current => range.GetFormat("Validation") as Rule
            ?? throw new COMException("Application-defined or object-defined error", unchecked((int)0x800A03EC));

        public bool ShowError { get => Current.ShowError; set => Current.ShowError = value; }
        public bool ShowInput { get => Current.ShowInput; set => Current.ShowInput = value; }
        public bool IgnoreBlank { get => Current.IgnoreBlank; set => Current.IgnoreBlank = value; }
        public string ErrorMessage { get => Current.ErrorMessage; set => Current.ErrorMessage = value; }
        public string ErrorTitle { get => Current.ErrorTitle; set => Current.ErrorTitle = value; }
        public string Formula1 => Current.Formula1;

        public void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null)
        {
            if (range.GetFormat("Validation") != null)
            {
                throw new COMException("Application-defined or object-defined error", unchecked((int)0x800A03EC));
            }
            range.SetFormat("Validation", new Rule { Type = Type, Formula1 = Formula1 as string });
        }

        public void Delete()
        {
            range.SetFormat("Validation", null);
        }

        private class Rule
        {
            public XlDVType Type;
            public string Formula1;
            public bool ShowError = true;
            public bool ShowInput = true;
            public bool IgnoreBlank = true;
            public string ErrorMessage;
            public string ErrorTitle;
        }
    }
}
