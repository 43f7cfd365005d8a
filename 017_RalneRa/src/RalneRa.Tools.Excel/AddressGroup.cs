/*
 * Merges worksheet row ranges that share one sheet and one column span into sorted,
 * non-overlapping blocks, and lets callers act on the matching Excel ranges. Either constructor
 * feeds Initialize, which sorts the addresses, merges touching rows and caches a text form such as
 * §'Sheet':A-C:1-5,8-8. TryParseAddressGroupString reads that text back into a group. Process then
 * splits the blocks into Range address strings and passes each resulting range to a caller action.
 */
namespace RalneRa.Tools.Excel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Excel = Microsoft.Office.Interop.Excel;

public class AddressGroup
{
	/// <summary>
	/// Matches the cached text form: a quoted sheet name, a start-end column pair, then
	/// comma-separated row pairs or single rows.
	/// </summary>
	private static readonly Regex addrBlockRx = new Regex(@"§\'(?<sheet>[^']+)\'\:(?<startcol>[A-z]+)-(?<endcol>[A-z]+):((((?<startrow>\d+)-(?<endrow>\d+))|(?<row>\d+))(,|$))*", RegexOptions.Compiled);

	public string? Sheet { get; set; }
	public string? StartCol { get; set; }
	public string? EndCol { get; set; }
	private IEnumerable<AddressInfo>? _addressBlocks;
	private string? _addressBlockString;

	public AddressGroup(IEnumerable<string> addresses)
		: this(addresses.Select(addStr => new AddressInfo(addStr)))
	{
	}

	public AddressGroup(IEnumerable<AddressInfo> addresses)
	{
		Initialize(addresses);
	}

	internal static AddressGroup Empty = new AddressGroup(Array.Empty<string>());

	private void Initialize(IEnumerable<AddressInfo> addresses)
	{
		// Empty keeps no blocks, so its cached string stays null.
		if (this == Empty) return;

		int? startRow = null;
		int? endRow = null;

		List<AddressInfo> blocks = new List<AddressInfo>();

		// Sorting by start row lets each address be compared only with the block being built.
		var orderedAddresses = addresses.OrderBy(a => a.StartRow).ToArray();

		foreach (var address in orderedAddresses)
		{
			if (StartCol != null)
			{
				if (!string.Equals(StartCol, address.StartCol,
					StringComparison.OrdinalIgnoreCase)
					|| !string.Equals(EndCol, address.EndCol,
						StringComparison.OrdinalIgnoreCase)
					|| !string.Equals(Sheet,
						address.SheetName, StringComparison.OrdinalIgnoreCase))
				{
					throw new ArgumentException(
						"All addresses in a group must have the same startcol, endcol and sheetname!");
				}
			}
			else
			{
				Sheet = address.SheetName;
				StartCol = address.StartCol;
				EndCol = address.EndCol;
			}

			if (startRow == null)
			{
				// first row
				startRow = address.StartRow!.Value;
				endRow = address.EndRow!.Value;
			}
			else
			{
				// check if next row is contiguous
				if (endRow + 1 < address.StartRow)
				{
					// start a new block
					blocks.Add(new AddressInfo(Sheet!, startRow.Value, endRow!.Value, StartCol!, EndCol!));
					startRow = address.StartRow!.Value;
					endRow = address.EndRow!.Value;
				}
				else
				{
					// Max keeps the wider end when an address lies inside the current block.
					endRow = Math.Max(endRow!.Value, address.EndRow!.Value);
				}
			}
		}

		if (startRow != null)
		{
			// Closes the last block, which the loop never adds itself.
			blocks.Add(new AddressInfo(Sheet!, startRow.Value, endRow!.Value, StartCol!, EndCol!));
		}

		_addressBlocks = blocks.ToArray();
		if (blocks.Count > 0)
		{
			var sb = new StringBuilder($"§'{Sheet}':{StartCol}-{EndCol}:");
			foreach (var block in blocks)
			{
				sb.Append($"{block.StartRow}-{block.EndRow},");
			}
			// Drops the trailing comma.
			sb.Remove(sb.Length - 1, 1);
			_addressBlockString = sb.ToString();
		}
		else
		{
			_addressBlockString = null;
		}
	}

	public static bool IsGroupAddressString(string input)
	{
		return addrBlockRx.IsMatch(input);
	}

	public static bool TryParseAddressGroupString(string input, out AddressGroup? addressGroup)
	{
		var match = addrBlockRx.Match(input);
		if (match.Success)
		{
			string sheet = match.Groups["sheet"].Value;
			string startCol = match.Groups["startcol"].Value;
			string endCol = match.Groups["endcol"].Value;

			List<AddressInfo> addresses = new List<AddressInfo>();
			// Row pairs are matched by capture index from the startrow and endrow groups.
			for (int i = 0; i < match.Groups["startrow"].Captures.Count; i++)
			{
				int startRow = int.Parse(match.Groups["startrow"].Captures[i].Value);
				int endRow = int.Parse(match.Groups["endrow"].Captures[i].Value);

				addresses.Add(new AddressInfo(sheet, startRow, endRow, startCol, endCol));
			}

			addressGroup = new AddressGroup(addresses);
			return true;
		}
		else
		{
			addressGroup = null;
			return false;
		}
	}

	/// <summary>
	/// Runs the passed in action for every range built from the group's blocks
	/// </summary>
	public string? Process(Excel.Workbook workbook, Action<Excel.Range> rangeAction)
	{
		AsyncHelper.Send(
			() =>
			{
				ProcessInternal(workbook, rangeAction);
			});

		return _addressBlockString;
	}

	private void ProcessInternal(Excel.Workbook workbook, Action<Excel.Range> rangeAction)
	{
		if (this == Empty) return;

		var sb = new StringBuilder();

		Excel.Worksheet sheet;
		try
		{
			// The sheet is looked up by name, and the active sheet is used if the lookup returns
			// null or throws a COMException.
			sheet = (Excel.Worksheet)((object)workbook.Sheets[Sheet!]
				?? (object)workbook.ActiveSheet)
				;
		}
		catch (System.Runtime.InteropServices.COMException)
		{
			sheet = (Excel.Worksheet)workbook.ActiveSheet;
		}

		List<string> addressStrings = new List<string>();
		foreach (var addr in _addressBlocks!)
		{
			var addStr = $"{addr.StartCol}{addr.StartRow}:{addr.EndCol}{addr.EndRow}";
			// The check counts the trailing comma already in the buffer, so each flushed string
			// stays at or below 255 characters once that comma is removed. The blocks are then
			// spread across several Range calls.
			if (addStr.Length + sb.Length > 255)
			{
				// flush then clear
				sb.Remove(sb.Length - 1, 1);
				addressStrings.Add(sb.ToString());
				sb.Clear();
			}
			sb.Append($"{addStr},");
		}
		if (sb.Length > 0)
		{
			sb.Remove(sb.Length - 1, 1);
			addressStrings.Add(sb.ToString());
		}

		foreach (var addressString in addressStrings)
		{
			Excel.Range rangeDest = sheet.Range[addressString];
			rangeAction(rangeDest);
		}
	}

	public override string ToString()
	{
		return _addressBlockString!;
	}
}
