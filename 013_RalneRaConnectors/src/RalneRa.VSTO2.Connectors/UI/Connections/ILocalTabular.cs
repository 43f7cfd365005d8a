/*
 * Adds missing mandatory columns to a local Excel table, matching headers case-insensitively by
 * default.
 */
using Microsoft.Office.Interop.Excel;
using RalneRa.Data;
using RalneRa.Tools.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Connectors
{
    public static class ILocalTabularExtensions
    {
        public static void EnsureColumnsExist(this ILocalTabular tabular, IEnumerable<string> mandatoryColumns, int insertPosition = 0, bool ignoreCase = true)
        {
            tabular.Format(listObject =>
            {
                var existing = listObject.GetHeaders().ToHashSet(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
                // Walking the list backwards and inserting each column at the same position keeps
                // the given order: with A, B and position 0, B goes in at 1, then A goes in at 1
                // and pushes B to 2.
                foreach (var column in mandatoryColumns.Reverse())
                {
                    if (!existing.Contains(column))
                        listObject.ListColumns.Add(insertPosition + 1).Name = column;
                }
            });
        }
    }
}
