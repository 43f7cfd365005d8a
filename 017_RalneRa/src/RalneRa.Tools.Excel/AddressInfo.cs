/*
 * Holds an Excel range address as an immutable value: a sheet name, optional start and end rows,
 * and columns kept both as letters and as indexes. Instances are built from parts or by parsing an
 * address string, and the text form is computed once through a Lazy<string>. Equality and hashing
 * use only the parts. Offsets and Intersect build new instances from indexes, so their text comes
 * from GetRangeAddress.
 */
namespace RalneRa.Tools.Excel;

using System;
using System.Text.RegularExpressions;

public struct AddressInfo
{
	/// <summary>
	/// Every part is optional, so Match always succeeds and the constructor judges validity by
	/// which named group succeeded. crcr comes before cr because nothing anchors the end, so cr
	/// alone would accept the A1 prefix of A1:C3.
	/// </summary>
	private static Regex regex = new Regex(@"^
        (
		    (
			    '(?'sheet'([^!]+))' |
                 (?'sheet'([^!]+))
            )
			!
		)?
		( 
			(?'crcr' \$?(?'col1'[A-Za-z]{1,3}) \$?(?'row1'\d+)   :   \$?(?'col2'[A-Za-z]{1,3}) \$?(?'row2'\d+) ) | 
            (?'cr' \$?(?'col1'[A-Za-z]{1,3}) \$?(?'row1'\d+) ) |
            (?'rr' \$?(?'row1'\d+)   :   \$?(?'row2'\d+) ) | 
			(?'cc' \$? (?'col1'[A-Za-z]{1,3}) : \$?(?'col2'[A-Za-z]{1,3}) )
		)?",
		RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);

	private readonly Lazy<string> qualifiedAddressString;

	private readonly string? _sheetName;
	private readonly int? _startRow;
	private readonly int? _endRow;
	private readonly string? _startCol;
	private readonly string? _endCol;
	private readonly int? _startColIndex;
	private readonly int? _endColIndex;

	public string? SheetName { get => _sheetName; }
	public int? StartRow { get => _startRow; }
	public int? EndRow { get => _endRow; }
	public string? StartCol { get => _startCol; }
	public string? EndCol { get => _endCol; }
	public int? StartColIndex { get => _startColIndex; }
	public int? EndColIndex { get => _endColIndex; }

	public int? Rows => EndRow - StartRow + 1;
	public int? Columns => EndColIndex - StartColIndex + 1;

	/// <summary>
	/// Column letters are stored uppercased, but the cached text is built on first use from the
	/// arguments as given.
	/// </summary>
	public AddressInfo(string sheetName, int startRow, int endRow, string startCol, string endCol)
	{
		this._sheetName = sheetName;
		this._startRow = startRow;
		this._endRow = endRow;
		this._startCol = startCol.ToUpper();
		this._endCol = endCol.ToUpper();
		this._startColIndex = ExcelHelpers.ColLettersToIndex(startCol);
		this._endColIndex = ExcelHelpers.ColLettersToIndex(endCol);

		this.qualifiedAddressString = new Lazy<string>(
			() => GetRangeAddress(sheetName, startRow, startCol, endRow, endCol));
	}

	/// <summary>
	/// Rows may be null for whole-column ranges; a null row prints as nothing, so the text then
	/// holds only column letters around the colon.
	/// </summary>
	public AddressInfo(string sheetName, int? startRow, int? endRow, int startCol, int endCol)
	{
		this._sheetName = sheetName;

		this._startRow = startRow;
		this._endRow = endRow;
		this._startColIndex = startCol;
		this._endColIndex = endCol;

		string startColName = ExcelHelpers.GetColumnName(startCol);
		string endColName = ExcelHelpers.GetColumnName(endCol);

		this._startCol = startColName;
		this._endCol = endColName;

		this.qualifiedAddressString = new Lazy<string>(
			() => GetRangeAddress(sheetName, startRow, startColName, endRow, endColName));
	}

	/// <summary>
	/// Always wraps the sheet name in apostrophes and parses the result, which ToString later
	/// returns unchanged.
	/// </summary>
	public AddressInfo(string sheetName, string addressString)
		: this($"'{sheetName}'!{addressString}")
	{
	}

	/// <summary>
	/// Combines the same seven values that Equals compares, so equal instances hash alike; the
	/// cached text takes no part in either.
	/// </summary>
	public override int GetHashCode()
	{
		return HashHelper.GetCompositeHashCode(GetType(),
			SheetName, StartCol, StartColIndex, StartRow, EndCol, EndColIndex, EndRow);
	}

	public override bool Equals(object? obj)
	{
		return obj is AddressInfo ai &&
			ai.SheetName == SheetName &&
			ai.StartCol == StartCol &&
			ai.StartColIndex == StartColIndex &&
			ai.StartRow == StartRow &&
			ai.EndCol == EndCol &&
			ai.EndColIndex == EndColIndex &&
			ai.EndRow == EndRow;
	}

	/// <summary>
	/// Shifts the whole range and needs non-null rows and columns. Two positional arguments bind
	/// here, since the other overload would need defaults filled in. B2:C3 with (1, 1) gives rows 3
	/// to 4 and column indexes one higher.
	/// </summary>
	public AddressInfo WithOffset(int rows = 0, int columns = 0)
	{
		return new AddressInfo(SheetName!, StartRow!.Value + rows, EndRow!.Value + rows, StartColIndex!.Value + columns, EndColIndex!.Value + columns);
	}

	public AddressInfo WithOffset(int fromStartRow = 0, int fromEndRow = 0, int fromStartCol = 0, int fromEndCol = 0)
	{
		return new AddressInfo(SheetName!, StartRow!.Value + fromStartRow, EndRow!.Value + fromEndRow, StartColIndex!.Value + fromStartCol, EndColIndex!.Value + fromEndCol);
	}

	/// <summary>
	/// Both ends are measured from the current start: StartRow 5 with fromStartRow 1 and rowCount 3
	/// spans rows 6 to 8, and columns follow the same rule.
	/// </summary>
	public AddressInfo WithOffsetFromStart(int fromStartRow = 0, int rowCount = 0, int fromStartCol = 0, int colCount = 0)
	{
		return new AddressInfo(SheetName!, StartRow!.Value + fromStartRow, StartRow!.Value + rowCount, StartColIndex!.Value + fromStartCol, StartColIndex!.Value + colCount);
	}

	public AddressInfo(string qualifiedAddressString)
	{
		var match = regex.Match(qualifiedAddressString);
		var gSheet = match.Groups["sheet"];
		var gRow1 = match.Groups["row1"];
		var gRow2 = match.Groups["row2"];
		var gCol1 = match.Groups["col1"];
		var gCol2 = match.Groups["col2"];

		// With no sheet prefix the failed group yields an empty SheetName, not null, which affects
		// the == checks in Equals and Intersects.
		this._sheetName = gSheet.Value;

		if (match.Groups["crcr"].Success)
		{
			// A1:C3 form
			this._startCol = gCol1.Value;
			this._startRow = int.Parse(gRow1.Value);
			this._endCol = gCol2.Value;
			this._endRow = int.Parse(gRow2.Value);

			this._startColIndex = ExcelHelpers.ColLettersToIndex(this._startCol!);
			this._endColIndex = ExcelHelpers.ColLettersToIndex(this._endCol!);
		}
		else if (match.Groups["cr"].Success)
		{
			this._startCol = gCol1.Value;
			this._startRow = int.Parse(gRow1.Value);
			this._endCol = this._startCol;
			this._endRow = this._startRow;

			this._startColIndex = ExcelHelpers.ColLettersToIndex(this._startCol!);
			this._endColIndex = ExcelHelpers.ColLettersToIndex(this._endCol!);
		}
		else if (match.Groups["cc"].Success)
		{
			this._startCol = gCol1.Value;
			this._startRow = null;
			this._endCol = gCol2.Value;
			this._endRow = null;

			this._startColIndex = ExcelHelpers.ColLettersToIndex(this._startCol!);
			this._endColIndex = ExcelHelpers.ColLettersToIndex(this._endCol!);
		}
		else if (match.Groups["rr"].Success)
		{
			this._startCol = null;
			this._startRow = int.Parse(gRow1.Value);
			this._endCol = null;
			this._endRow = int.Parse(gRow2.Value);

			this._startColIndex = null;
			this._endColIndex = null;
		}
		else
		{
			throw new ArgumentException("Invalid address");
		}

		// The input is kept verbatim, so ToString returns it as given, not normalised.
		this.qualifiedAddressString = new Lazy<string>(
			() => qualifiedAddressString);
	}

	public override string ToString()
	{
		return qualifiedAddressString.Value;
	}

	/// <summary>
	/// Omits the prefix for a null or blank sheet and always emits the colon form, so Sheet1 with
	/// A1 to A1 gives Sheet1!A1:A1.
	/// </summary>
	public static string GetRangeAddress(string? sheet, int? startRow, string? startCol, int? endRow, string? endCol, bool quoteSheetNameIfNeeded = true)
	{
		// see: https://stackoverflow.com/a/7818672
		string sheetName = string.Empty;
		if (!string.IsNullOrWhiteSpace(sheet))
		{
			if (quoteSheetNameIfNeeded)
			{
				// see: https://stackoverflow.com/a/16828639
				var isValidName = Regex.IsMatch(sheet, @"^\w+$");
				// Names made only of word characters stay bare; others are wrapped in apostrophes
				// with inner apostrophes doubled, so My Sheet becomes 'My Sheet'.
				if (isValidName)
				{
					sheetName = sheet;
				}
				else
				{
					string quoted = "'" + sheet.Replace("'", "''") + "'";
					sheetName = quoted;
				}
			}
			else
			{
				sheetName = sheet;
			}

			sheetName += "!";
		}

		return $"{sheetName}{startCol}{startRow}:{endCol}{endRow}";
	}

	/// <summary>
	/// Sheets must match exactly. Rows are compared only when both ranges have them, and columns
	/// likewise, so a missing dimension counts as overlapping. Rows 1 to 3 against rows 4 to 9
	/// return false.
	/// </summary>
	public bool Intersects(AddressInfo other)
	{
		if (this.SheetName != other.SheetName) return false;

		if (other.EndRow != null && this.StartRow != null && other.StartRow != null && this.EndRow != null)
		{
			if (!(((other.EndRow ?? 0) >= (this.StartRow ?? 0)) &&
				((other.StartRow ?? 0) <= (this.EndRow ?? 0))))
			{
				return false;
			}
		}

		if (other.EndColIndex != null && this.StartColIndex != null && other.StartColIndex != null && this.EndColIndex != null)
		{
			return ((other.EndColIndex ?? 0) >= (this.StartColIndex ?? 0)) &&
				((other.StartColIndex ?? 0) <= (this.EndColIndex ?? 0));
		}

		return true;
	}

	/// <summary>
	/// Needs every bound on both sides, since .Value throws on null. B2:D5 and C4:F9 give rows 4 to
	/// 5 over the indexes of C to D; None comes back for different sheets or no overlap.
	/// </summary>
	public Option<AddressInfo> Intersect(AddressInfo other)
	{
		if (this.SheetName != other.SheetName) return None.Value;

		int top = Math.Max(StartRow!.Value, other.StartRow!.Value);
		int bottom = Math.Min(EndRow!.Value, other.EndRow!.Value);
		if (top > bottom)
		{
			return None.Value;
		}

		int left = Math.Max(StartColIndex!.Value, other.StartColIndex!.Value);
		int right = Math.Min(EndColIndex!.Value, other.EndColIndex!.Value);
		if (left <= right)
		{
			return new AddressInfo(SheetName!, top, bottom, left, right);
		}
		else
		{
			return None.Value;
		}
	}

	public static implicit operator string(AddressInfo ai)
	{
		return ai.ToString();
	}
}
