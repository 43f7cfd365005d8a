/*
 * Exposes a table function that turns a flat argument list into name/value rows. Create declares
 * two columns and a fixed pool of positional parameters; GetData then pairs the supplied values in
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;

namespace RalneRa.Engines
{
    class UnpivotModule : TVFBase
    {
        const int MaxParamCount = 1000;

        public UnpivotModule()
            : base("UnpivotModule")
        {
        }

        public override SQLiteErrorCode Create(SQLiteConnection connection, IntPtr pClientData, string[] arguments, ref SQLiteVirtualTable table, ref string error)
        {
            Array2DResult newTable = new Array2DResult();
            table = newTable;

            newTable.Columns.AddRange(new string[] { "name", "value" });
            // Declares p0 through p999, so one call can pass up to 500 name/value pairs.
            for (int i = 0; i < MaxParamCount; i++)
                newTable.Parameters.Add(string.Format("p{0}", i));

            DeclareTable(connection, GetTableCreationCommand(newTable), ref error);
            error = string.Empty;
            return SQLiteErrorCode.Ok;
        }

        protected override object GetData(TabularResult table)
        {
            // Copies the keys first so values can be reassigned while looping; DBNull becomes
            // null.
            foreach (var key in table.ParameterValues.Keys.ToList())
            {
                if (table.ParameterValues[key] == DBNull.Value)
                {
                    table.ParameterValues[key] = null;
                }
            }
            object[,] newArray = new object[table.ParameterValues.Count / 2, 2];
            // Even positions fill the name column and odd positions the value column; for
            // arguments ('a', 1, 'b', 2), the rows are (a, 1) and (b, 2).
            for (int i = 0; i < table.ParameterValues.Count(); i++)
            {
                if (i % 2 == 0)
                    newArray[i / 2, 0] = table.ParameterValues.ElementAt(i).Value;
                else
                    newArray[i / 2, 1] = table.ParameterValues.ElementAt(i).Value;
            }
            return newArray;
        }
    }
}
