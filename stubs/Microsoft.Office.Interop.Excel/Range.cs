// Stand-in for the Excel primary interop assembly (Excel is the host and is not available here):
// the Range object and what hangs off it, backed by the in-memory Excel (see InMemory/).
// Excel's indexed properties (Range[...], Value[...]) are given as a property plus the get_X/set_X methods the callers use.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface Range : IEnumerable
    {
        Application Application { get; }
        dynamic Parent { get; }
        Worksheet Worksheet { get; }
        ListObject ListObject { get; }
        Areas Areas { get; }
        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        int Count { get; }
        int Row { get; }
        int Column { get; }
        dynamic this[object RowIndex, object ColumnIndex = null] { get; set; }
        dynamic Value { get; set; }
        dynamic Formula { get; set; }
        dynamic HasFormula { get; }
        dynamic NumberFormatLocal { get; set; }
        dynamic WrapText { get; set; }
        dynamic Left { get; }
        dynamic Top { get; }
        Validation Validation { get; }
        Interior Interior { get; }
        dynamic get_Value(object RangeValueDataType = null);
        void set_Value(object RangeValueDataType = null, object value = null);
        string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null);
        dynamic Insert(object Shift = null, object CopyOrigin = null);
        dynamic Delete(object Shift = null);
        dynamic Select();
        dynamic Activate();
        dynamic AutoFit();
        dynamic ClearFormats();
    }

    public interface Areas : IEnumerable
    {
    }

    public interface Ranges : IEnumerable
    {
    }

    public interface Validation
    {
        bool ShowError { get; set; }
        bool ShowInput { get; set; }
        bool IgnoreBlank { get; set; }
        string ErrorMessage { get; set; }
        string ErrorTitle { get; set; }
        void Add(XlDVType Type, object AlertStyle = null, object Operator = null, object Formula1 = null, object Formula2 = null);
        void Delete();
    }

    public interface Interior
    {
        dynamic Color { get; set; }
    }
}
