/*
 * Helpers that inspect an Excel defined Name: they parse what it refers to or classify it, and
 * turn any COM failure into false.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace RalneRa.Tools.Excel
{
    public static class NameExtensions
    {
        public static AddressInfo GetAddressInfo(this Name name)
        {
            return new AddressInfo(((string)name.RefersTo)?.TrimStart('='));
        }

        public static bool IsValidLocalName(this Name name)
        {
            try
            {
                // Rejects any formula containing '#', any mention of '.xls' in any letter case,
                // and a name set to an empty string literal; a null RefersTo becomes empty and
                // passes.
                var refersTo = name.RefersTo?.ToString() ?? "";
                return
                    !refersTo.Contains("#") &&
                    !refersTo.ToLower().Contains(".xls") &&
                    refersTo != "=\"\"";
            }
            catch
            {
                return false;
            }
        }

        public static bool IsSingleCellReference(this Name name)
        {
            try
            {
                var rng = name.RefersToRange;
                return rng != null && rng.Count == 1;
            }
            catch
            {
                return false;
            }
        }
    }
}
