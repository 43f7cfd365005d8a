// Part of the in-memory Excel stand-in (Excel is not available here): a rectangle of cells and the A1 notation
// that names it ("$A$1:$C$3", "A:C", "1:3", "'My Sheet'!B2").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    internal struct Area
    {
        public const int MaxRows = 1048576;
        public const int MaxColumns = 16384;

        private static readonly Regex a1 = new Regex(
            @"^\$?(?<c1>[A-Za-z]{1,3})?\$?(?<r1>\d+)?(:\$?(?<c2>[A-Za-z]{1,3})?\$?(?<r2>\d+)?)?$", RegexOptions.Compiled);

        public Area(int top, int left, int bottom, int right)
        {
            Top = Math.Min(top, bottom);
            Left = Math.Min(left, right);
            Bottom = Math.Max(top, bottom);
            Right = Math.Max(left, right);
        }

        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }
        public int Rows => Bottom - Top + 1;
        public int Columns => Right - Left + 1;
        public long Cells => (long)Rows * Columns;
        public bool IsWholeColumns => Top == 1 && Bottom == MaxRows;
        public bool IsWholeRows => Left == 1 && Right == MaxColumns;

        public bool Contains(int row, int column)
        {
            return row >= Top && row <= Bottom && column >= Left && column <= Right;
        }

        public Area? Intersect(Area other)
        {
            int top = Math.Max(Top, other.Top), bottom = Math.Min(Bottom, other.Bottom);
            int left = Math.Max(Left, other.Left), right = Math.Min(Right, other.Right);
            return top <= bottom && left <= right ? new Area(top, left, bottom, right) : (Area?)null;
        }

        public Area Offset(int rows, int columns)
        {
            return new Area(Top + rows, Left + columns, Bottom + rows, Right + columns);
        }

        public static Area Cell(int row, int column)
        {
            return new Area(row, column, row, column);
        }

        public static IEnumerable<Area> ParseList(string addresses)
        {
            return addresses.Split(',').Select(a => Parse(a.Trim()));
        }

        public static Area Parse(string address)
        {
            var match = a1.Match(address);
            var c1 = match.Groups["c1"].Value;
            var r1 = match.Groups["r1"].Value;
            var c2 = match.Groups["c2"].Value;
            var r2 = match.Groups["r2"].Value;
            if (!match.Success || (c1 == "" && r1 == ""))
            {
                throw BadReference(address);
            }
            if (!match.Groups[1].Success)
            {
                if (c1 == "" || r1 == "")
                {
                    throw BadReference(address);
                }
                return Cell(int.Parse(r1), ColumnIndex(c1));
            }
            if ((c1 == "") != (c2 == "") || (r1 == "") != (r2 == ""))
            {
                throw BadReference(address);
            }
            return new Area(
                r1 == "" ? 1 : int.Parse(r1),
                c1 == "" ? 1 : ColumnIndex(c1),
                r2 == "" ? MaxRows : int.Parse(r2),
                c2 == "" ? MaxColumns : ColumnIndex(c2));
        }

        public static int ColumnIndex(string letters)
        {
            return letters.ToUpperInvariant().Aggregate(0, (index, letter) => index * 26 + letter - 'A' + 1);
        }

        public static string ColumnName(int index)
        {
            var name = new StringBuilder();
            for (; index > 0; index = (index - 1) / 26)
            {
                name.Insert(0, (char)('A' + (index - 1) % 26));
            }
            return name.ToString();
        }

        public string ToA1(bool rowAbsolute = true, bool columnAbsolute = true)
        {
            string row(int r) => (rowAbsolute ? "$" : "") + r.ToString(CultureInfo.InvariantCulture);
            string column(int c) => (columnAbsolute ? "$" : "") + ColumnName(c);
            if (IsWholeColumns && !IsWholeRows)
            {
                return column(Left) + ":" + column(Right);
            }
            if (IsWholeRows && !IsWholeColumns)
            {
                return row(Top) + ":" + row(Bottom);
            }
            var first = column(Left) + row(Top);
            return Rows == 1 && Columns == 1 ? first : first + ":" + column(Right) + row(Bottom);
        }

        public string ToR1C1()
        {
            var first = $"R{Top}C{Left}";
            return Rows == 1 && Columns == 1 ? first : first + $":R{Bottom}C{Right}";
        }

        public static string QuoteSheetName(string sheetName)
        {
            return Regex.IsMatch(sheetName, @"^\w+$") ? sheetName : "'" + sheetName.Replace("'", "''") + "'";
        }

        public static COMException BadReference(string address)
        {
            return new COMException($"Exception from HRESULT: 0x800A03EC ('{address}' is not a valid reference)", unchecked((int)0x800A03EC));
        }
    }
}
