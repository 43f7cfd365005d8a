using System.Text.RegularExpressions;

namespace RalneRa.Tools.Excel
{
    public static class AddressExtensions
    {
        private static readonly Regex address = new Regex(@"^(('[^']+'|[^!']+)!)?\$?[A-Za-z]{1,3}\$?\d+(:\$?[A-Za-z]{1,3}\$?\d+)?$");

        /// <summary>
        /// Whether the text is a range address ("B2", "B2:C3", "Sheet1!B2:C3", "'My sheet'!B2") or a group of addresses.
        /// </summary>
        public static bool IsAddress(this string text) => address.IsMatch(text.Trim()) || AddressGroup.IsGroupAddressString(text);
    }
}
