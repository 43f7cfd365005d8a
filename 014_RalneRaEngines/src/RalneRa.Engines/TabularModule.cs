/*
 * Exposes in-memory ITabular data sets to SQLite as virtual tables by implementing the
 * System.Data.SQLite module callbacks. Create finds the tabular whose quoted key matches the
 * requested source name, wraps it in a TabularVirtualTable and declares a matching schema to
 * SQLite. BestIndex encodes the usable comparison constraints as an index string of "Op(column);"
 * segments with a cost estimate. Filter parses that string, together with the bound values, back
 * into FilterCriterion objects and loads the matching rows into a TabularCursor, which Next, Eof,
 * Column and RowId then walk. Update sends deletes, inserts and updates to the virtual table, and
 * Commit flushes its changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using RalneRa.Data;
using System.Data.SQLite;

namespace RalneRa.Engines
{
    public class TabularModule : SQLiteModule
    {
        /// <summary>
        /// Lists the SQLite constraint operators that can be pushed down to the tabular as filter
        /// operators. BestIndex claims only constraints whose operator is a key here and leaves the
        /// rest for SQLite to check. ParseCriteria indexes this map directly, so it relies on the
        /// index string holding only these operators.
        /// </summary>
        static Dictionary<SQLiteIndexConstraintOp, FilterCriterion.Operator> opMap =
            new Dictionary<SQLiteIndexConstraintOp, FilterCriterion.Operator>()
            {
                {SQLiteIndexConstraintOp.EqualTo, FilterCriterion.Operator.EqualTo},
                {SQLiteIndexConstraintOp.LessThanOrEqualTo, FilterCriterion.Operator.LessThanOrEqualTo},
                {SQLiteIndexConstraintOp.GreaterThan, FilterCriterion.Operator.GreaterThan},
                {SQLiteIndexConstraintOp.LessThan, FilterCriterion.Operator.LessThan},
                {SQLiteIndexConstraintOp.GreaterThanOrEqualTo, FilterCriterion.Operator.GreaterThanOrEqualTo},
                {SQLiteIndexConstraintOp.NotEqualTo, FilterCriterion.Operator.NotEqualTo},
            };

        public const string ModuleName = "TabularModule";
        /// <summary>
        /// Source data sets keyed by name; Create picks one by comparing the quoted key with
        /// arguments[3].
        /// </summary>
        private readonly Dictionary<string, ITabular> tabulars;
        /// <summary>
        /// Used only to pass its DateTimeFormat to each virtual table that Create builds.
        /// </summary>
        private readonly SQLiteConnectionStringBuilder connectionStringBuilder;

        public TabularModule(Dictionary<string, ITabular> tabulars, string connectionString) : base(ModuleName)
        {
            this.tabulars = tabulars;
            this.connectionStringBuilder = new SQLiteConnectionStringBuilder(connectionString);
        }

        public override SQLiteErrorCode Begin(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Close(SQLiteVirtualTableCursor cursor)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// The index is the column's position in the declared schema and selects both the cell and
        /// the table's setter delegate, so both must follow the order of Data.Columns.
        /// </summary>
        public override SQLiteErrorCode Column(SQLiteVirtualTableCursor cursor, SQLiteContext context, int index)
        {
            var curs = cursor as TabularCursor;
            var table = curs.Table as TabularVirtualTable;
            var value = curs.CurrentRow[index];
            // A null cell becomes SQL NULL; any other value goes through the column's typed
            // setter.
            if (value == null)
            {
                context.SetNull();
            }
            else
            {
                table.SetValueActions[index](context, value);
            }

            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Commit(SQLiteVirtualTable table)
        {
            (table as TabularVirtualTable).CommitChanges();
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Connect reuses Create, so reconnecting rebuilds the virtual table and declares its
        /// schema again.
        /// </summary>
        public override SQLiteErrorCode Connect(SQLiteConnection connection, IntPtr pClientData, string[] arguments, ref SQLiteVirtualTable table, ref string error)
        {
            return Create(connection, pClientData, arguments, ref table, ref error);
        }

        /// <param name="pClientData">The original client data pointer for this module</param>
        /// <param name="arguments">
        ///        arguments[0] - module name
        ///        arguments[1] - database name
        ///        arguments[2] - new table name
        ///        arguments[3] - table name to use for column definitions
        /// </param>
        public override SQLiteErrorCode Create(SQLiteConnection connection, IntPtr pClientData, string[] arguments, ref SQLiteVirtualTable vTable,
            ref string error)
        {
            // Single throws unless exactly one key, once quoted, equals arguments[3], so that
            // argument must arrive in the same quoted form. The columns of the result drive the
            // schema declared below.
            var t = tabulars.Single(kvp => SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(kvp.Key) == arguments[3]).Value.WithAutoDetectedTypes();

            vTable = new TabularVirtualTable(t, arguments, connectionStringBuilder.DateTimeFormat);

            var sb = new StringBuilder("CREATE TABLE " + SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(arguments[2]) + "(");
            foreach (var c in t.Columns)
            {
                // Each column becomes its quoted name, an optional "hidden" marker, its SQL type
                // and, for Text columns only, the NOCASE_INVARIANT collation. For example, a
                // visible Text column yields its quoted name, an empty slot, "text" and the
                // collation clause, followed by a comma.
                sb.AppendFormat("{0} {1} {2} {3},", SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(c.Name), c.IsHidden ? "hidden" : "", GetSqlTypeString(c.DataType), c.DataType == BaseDataType.Text ? "COLLATE NOCASE_INVARIANT" : "" );
            }

            // Drops the trailing comma left by the last column before closing the list.
            var declString = sb.ToString().TrimEnd(',') + ")";
            var declErrorMessage = string.Empty;
            // DeclareTable reports failure through the message; a non-empty message is raised as
            // an exception instead of being returned as an error code.
            DeclareTable(connection, declString, ref declErrorMessage);
            if (!string.IsNullOrEmpty(declErrorMessage))
            {
                throw new Exception(String.Format("Unable to create table. Message: {0}", declErrorMessage));
            }

            error = string.Empty;
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Destroy(SQLiteVirtualTable table)
        {
            (table as TabularVirtualTable).Destroy();
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Disconnect performs the same teardown as Destroy.
        /// </summary>
        public override SQLiteErrorCode Disconnect(SQLiteVirtualTable table)
        {
            (table as TabularVirtualTable).Destroy();
            return SQLiteErrorCode.Ok;
        }
        public override bool Eof(SQLiteVirtualTableCursor cursor)
        {
            return (cursor as TabularCursor).IsEnd;
        }

        /// <summary>
        /// Each usable constraint with a mapped operator gets the next argvIndex, starting at 1,
        /// and omit=1 so SQLite does not check it again. For example, a=5 AND b&gt;2 with a at
        /// column 0 and b at column 3 gives argvIndex 1 and 2 and the index string
        /// "EqualTo(0);GreaterThan(3);", so Filter receives the values in the same order as the
        /// segments.
        /// </summary>
        public override SQLiteErrorCode BestIndex(SQLiteVirtualTable table, SQLiteIndex index)
        {
            var tabular = (table as TabularVirtualTable).Data;

            var criteria = new List<FilterCriterion>();
            int cnt = 1;

            for (int i = 0; i < index.Inputs.Constraints.Count(); i++)
            {
                var c = index.Inputs.Constraints[i];
                FilterCriterion.Operator op;
                if (c.usable == 1 && opMap.TryGetValue(c.op, out op))
                {
                    index.Outputs.ConstraintUsages[i].argvIndex = cnt++;
                    index.Outputs.ConstraintUsages[i].omit = 1;
                    index.Outputs.IndexString += String.Format("{0}({1});", c.op, c.iColumn);
                    // The operand stays null because values are not known yet; these criteria only
                    // feed the cost estimate.
                    criteria.Add(new FilterCriterion(c.iColumn, null, op));
                }
            }

            if (criteria.Count > 0)
            {
                index.Outputs.EstimatedCost = tabular.EstimateQueryCost(criteria);
                index.Outputs.IndexNumber = 1;
            }
            else 
            {
                // With nothing pushed down, the cost is the maximum and index number -1 tells
                // Filter to return every row.
                index.Outputs.EstimatedCost = double.MaxValue;
                index.Outputs.IndexNumber = -1;
            }

            return SQLiteErrorCode.Ok;
        }
        public override SQLiteErrorCode Filter(SQLiteVirtualTableCursor cursor, int indexNumber, string indexString, SQLiteValue[] values)
        {
            var cur = cursor as TabularCursor;
            var table = cursor.Table as TabularVirtualTable;

            if (indexNumber != -1)
            {
                // ToArray runs the lazy ParseCriteria in full before Query is called.
                var criteria = ParseCriteria(indexString, values, table.Data.Columns).ToArray();
                var res = table.Data.Query(criteria);

                cur.Init(res);
            }
            else
            {
                cur.Init(table.Data.Rows.ToArray());
            }

            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Pairs the i-th segment of the index string with values[i], which holds because BestIndex
        /// gave argvIndex values in the same order as it wrote the segments. Enum.Parse reverses
        /// the operator-name formatting from BestIndex. Segments beyond the number of values are
        /// not read.
        /// </summary>
        static IEnumerable<FilterCriterion> ParseCriteria(string indexString, SQLiteValue[] values, IColumnsCollection tableColumns)
        {
            var segments = indexString.Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < values.Length; i++)
            {
                var match = Regex.Match(segments[i], @"(?'op'\w+)\((?'colIdx'\d+)\)");
                if (!match.Success)
                {
                    throw new ArgumentException("Invalid index string");
                }

                var op = (SQLiteIndexConstraintOp) Enum.Parse(typeof(SQLiteIndexConstraintOp), match.Groups["op"].Value);
                var colIdx = Int32.Parse(match.Groups["colIdx"].Value);
                var val = values[i];
                // Each value is persisted before its Value is read, the same step Update takes.
                val.Persist();
                var operand = val.Value;
                var qsOp = opMap[op];
                yield return new FilterCriterion(colIdx, operand, qsOp);
            }
        }

        /// <summary>
        /// Shifts a Julian day number into an OLE Automation date by subtracting the constant, so
        /// 2415020.5 becomes OA date 2.0 before FromOADate converts it.
        /// </summary>
        public static DateTime ReadJulianDateTime(double julianDate)
        {
            return DateTime.FromOADate(julianDate - 2415018.5);
        }
        public override SQLiteErrorCode Next(SQLiteVirtualTableCursor cursor)
        {
            (cursor as TabularCursor).MoveNext();
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Open(SQLiteVirtualTable table, ref SQLiteVirtualTableCursor cursor)
        {
            // Each Open creates a separate cursor over the same virtual table; its rows are set
            // later by Filter.
            cursor = new TabularCursor((TabularVirtualTable)table);
            return SQLiteErrorCode.Ok;
        }

        public override bool FindFunction(SQLiteVirtualTable table, int argumentCount, string name, ref SQLiteFunction function, ref IntPtr pClientData)
        {
            return false;
        }

        public override SQLiteErrorCode Release(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotImplementedException();
        }

        public override SQLiteErrorCode Rename(SQLiteVirtualTable table, string newName)
        {
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Rollback(SQLiteVirtualTable table)
        {
            throw new NotImplementedException();
        }

        public override SQLiteErrorCode RollbackTo(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotImplementedException();
        }

        public override SQLiteErrorCode RowId(SQLiteVirtualTableCursor cursor, ref long rowId)
        {
            var cur = cursor as TabularCursor;
            // Reports the row's own RowId, which Update later passes back to GetRowById.
            rowId = cur.CurrentRow.RowId;
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Savepoint(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotImplementedException("Transactions are not currently supported in TabularModule.");
        }

        public override SQLiteErrorCode Sync(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Follows the SQLite update convention: a single value deletes that rowid; a NULL first
        /// value inserts; otherwise values[0] is the existing rowid and the column values start at
        /// index 2. Every value is persisted before any branch reads it.
        /// </summary>
        public override SQLiteErrorCode Update(SQLiteVirtualTable table, SQLiteValue[] values, ref long rowId)
        {
            foreach (var v in values)
            {
                v.Persist();
            }

            var curTable = (TabularVirtualTable)table;
            if (values.Count() == 1)
            {
                //delete
                var rId = (long)values.Single().Value;
                var row = curTable.Data.GetRowById(rId);
                curTable.Data.Delete(row);
            }
            else if (values.First().Value == DBNull.Value)
            {
                //insert
                object[] data = new object[values.Count() - 2];
                for (int i = 2; i < values.Count(); i++)
                {
                    data[i - 2] = values.ElementAt(i).Value;
                }
                (table as TabularVirtualTable).InsertRow(data);
            }
            else
            {
                //update
                var rowId32 = (int)(long)values.First().Value;
                var row = curTable.Data.GetRowById(rowId32);
                // Every column is written one at a time, including columns the statement did not
                // change.
                for (int i = 2; i < values.Count(); i++)
                {
                    object newValue = values[i].Value;
                    // DBNull is stored as null, which Column then turns back into SQL NULL.
                    if (newValue == DBNull.Value)
                    {
                        newValue = null;
                    }
                    (table as TabularVirtualTable).Update(row, i - 2, newValue);
                }

            }

            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Any type not listed here gives an empty string, leaving the declared column type blank.
        /// </summary>
        static internal string GetSqlTypeString(BaseDataType type)
        {
            if (type == BaseDataType.Number)
                return "numeric";

            if(type == BaseDataType.Boolean)
                return "boolean";

            if(type == BaseDataType.Text)
                return "text";

            if(type == BaseDataType.DateTime)
                return "datetime";

            return "";
        }
    }
}
