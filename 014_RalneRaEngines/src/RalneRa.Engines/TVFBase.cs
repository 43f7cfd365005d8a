/*
 * Exposes the data that a derived class's GetData produces as an SQLite table-valued function,
 * through the System.Data.SQLite virtual-table module API. BestIndex writes each constraint's
 * column number into the index string. Filter reads that string back, copies hidden-column
 * arguments into ParameterValues, calls GetData, loads the result into the TabularResult and
 * stores a snapshot on the cursor. Column, Next, Eof and RowId then walk that snapshot by row
 * index. Column numbers below Columns.Count are data columns, and the higher ones are hidden
 * parameters, matching the CREATE TABLE text from GetTableCreationCommand.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;

namespace RalneRa.Engines
{
    /// <summary>
    /// This abstract base class takes care of some SQLiteModule methods.
    /// The actual data loading is done by derived classes in the GetData method.
    /// </summary>
    abstract class TVFBase : SQLiteModule
    {
        public TVFBase(string moduleName)
            : base(moduleName)
        {
        }

        public override SQLiteErrorCode Begin(SQLiteVirtualTable table)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A scan is planned only when every constraint is usable. Each constraint then gets
        /// argvIndex i+1, so its value reaches Filter as values[i], and its column number is
        /// appended to IndexString; for example, constraints on columns 3 and 1 give "3;1;".
        /// Constraints on hidden parameter columns are marked omit so SQLite does not re-check them
        /// against returned rows, while data-column constraints are still checked by SQLite.
        /// </summary>
        public override SQLiteErrorCode BestIndex(SQLiteVirtualTable table, SQLiteIndex index)
        {
            TabularResult table1 = table as TabularResult;
            index.Outputs.IndexString = string.Empty;
            if (index.Inputs.Constraints.All(c => c.usable == 1))
            {
                for (int i = 0; i < index.Outputs.ConstraintUsages.Count(); i++)
                {
                    var constraint = index.Inputs.Constraints.ElementAt(i);
                    index.Outputs.ConstraintUsages.ElementAt(i).argvIndex = i + 1;
                    index.Outputs.ConstraintUsages.ElementAt(i).omit =
                        (byte)(constraint.iColumn >= table1.Columns.Count ? 1 : 0);
                    index.Outputs.IndexString += string.Format("{0};", constraint.iColumn);
                }
            }
            else
            {
                // When any constraint is unusable, the maximal cost steers SQLite toward a plan in
                // which all arguments can be supplied.
                index.Outputs.IndexNumber = -1;
                index.Outputs.EstimatedCost = Double.MaxValue;
            }

            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Close(SQLiteVirtualTableCursor cursor)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Indexes past the data columns read from ParameterValuesArray, so a hidden column returns
        /// the argument passed for it; with 2 data columns, index 3 reads parameter 1. DateTime
        /// goes out as sortable "s" text and bool as 0 or 1, since SQLite has neither type.
        /// </summary>
        public override SQLiteErrorCode Column(SQLiteVirtualTableCursor cursor, SQLiteContext context, int index)
        {
            ResultCursor resultCursor = cursor as ResultCursor;
            TabularResult table = resultCursor.Result as TabularResult;

            Object returnval;
            if (index < table.Columns.Count)
                returnval = table[resultCursor.CurrentIndex, index];
            else
                returnval = table.ParameterValuesArray[index - table.Columns.Count()];

            if (returnval == null)
                context.SetNull();
            else if (returnval is int)
                context.SetInt((int)returnval);
            else if (returnval is DateTime)
                context.SetString(((DateTime)returnval).ToString("s"));
            else if (returnval is string)
                context.SetString(returnval as string);
            else if (returnval is bool)
                context.SetInt(((bool)returnval) ? 1 : 0);
            else if (returnval is Int64)
                context.SetInt64((Int64)returnval);
            else if (returnval is double || returnval is decimal || returnval is float)
                context.SetDouble(Convert.ToDouble(returnval));
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Commit(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Connecting to an existing table takes the same path as creating one, through the derived
        /// class's Create.
        /// </summary>
        public override SQLiteErrorCode Connect(SQLiteConnection connection, IntPtr pClientData, string[] arguments, ref SQLiteVirtualTable table, ref string error)
        {
            return Create(connection, pClientData, arguments, ref table, ref error);
        }

        public override SQLiteErrorCode Destroy(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Disconnect(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        public override bool Eof(SQLiteVirtualTableCursor cursor)
        {
            ResultCursor resultCursor = cursor as ResultCursor;
            // CurrentIndex is zero-based, so the scan ends once it reaches the row count that
            // Filter set.
            return resultCursor.CurrentIndex >= resultCursor.Count;
        }

        public override SQLiteErrorCode Filter(SQLiteVirtualTableCursor cursor, int indexNumber, string indexString, SQLiteValue[] values)
        {
            ResultCursor resultCursor = cursor as ResultCursor;
            TabularResult table = cursor.Table as TabularResult;

            // Decodes the column numbers written by BestIndex; position i matches values[i]
            // because BestIndex assigned argvIndex i+1.
            var indexes = indexString.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(iStr => int.Parse(iStr)).ToArray();

            // Clearing first keeps arguments from an earlier call from carrying over into this
            // one.
            table.ParameterValues.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                var value = values[i];
                // Persist keeps the value readable after the native call returns, since it is read
                // later through ParameterValues.
                value.Persist();
                var vidx = indexes[i];

                if (vidx >= table.Columns.Count)
                {
                    // The hidden column number minus the data column count gives the parameter's
                    // position; for example, column 4 with 3 data columns names Parameters[1].
                    var prmName = table.Parameters[vidx - table.Columns.Count];
                    table.ParameterValues[prmName] = value.Value;
                }
            }

            try
            {
                Object returnval = GetData(table);

                table.InitializeData(returnval);
                resultCursor.Result = table.Snapshot();

                // Resets the cursor to the first row of the newly loaded data.
                resultCursor.Count = table.ItemCount;
                resultCursor.CurrentIndex = 0;
            }
            catch (Exception ex)
            {
                // Adds the function's Source name to any failure and keeps the original exception
                // as the inner exception.
                throw new Exception(string.Format("Error while executing function '{0}'. Message: {1}", table.Source, ex.Message), ex);
            }
            return SQLiteErrorCode.Ok;
        }

        public override bool FindFunction(SQLiteVirtualTable table, int argumentCount, string name, ref SQLiteFunction function, ref IntPtr pClientData)
        {
            return false;
        }

        public override SQLiteErrorCode Next(SQLiteVirtualTableCursor cursor)
        {
            ++((cursor as ResultCursor).CurrentIndex);
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Open(SQLiteVirtualTable table, ref SQLiteVirtualTableCursor cursor)
        {
            cursor = new ResultCursor(table);
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Release(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode Rename(SQLiteVirtualTable table, string newName)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode Rollback(SQLiteVirtualTable table)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode RollbackTo(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode RowId(SQLiteVirtualTableCursor cursor, ref long rowId)
        {
            // Row ids are the zero-based row positions within the current result.
            rowId = (cursor as ResultCursor).CurrentIndex;
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Savepoint(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode Sync(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Update(SQLiteVirtualTable table, SQLiteValue[] values, ref long rowId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the declaration SQLite needs for the virtual table, with data columns first and
        /// then parameters marked HIDDEN, so the column numbering matches Column and Filter. For
        /// example, Columns a,b and Parameters p give "CREATE TABLE upivot(a,b,p HIDDEN);". The
        /// trailing comma is dropped only when something was appended.
        /// </summary>
        protected static string GetTableCreationCommand(TabularResult table)
        {
            var returnval = new StringBuilder();
            foreach (var col in table.Columns)
            {
                returnval.AppendFormat("{0},", col);
            }
            foreach (var prm in table.Parameters)
            {
                returnval.AppendFormat("{0} HIDDEN,", prm);
            }
            if (returnval.Length > 0)
                returnval.Remove(returnval.Length - 1, 1);
            return string.Format("CREATE TABLE upivot({0});", returnval.ToString());

        }

        /// <summary>
        /// Derived classes produce the raw data for the current ParameterValues here; Filter passes
        /// the result to InitializeData.
        /// </summary>
        protected abstract Object GetData(TabularResult table);

        /// <summary>
        /// Holds the table state that Filter fills and cursors read: the column and parameter
        /// names, the latest argument values, and the loaded rows reached through the row and
        /// column indexer.
        /// </summary>
        internal abstract class TabularResult : SQLiteVirtualTable
        {
            public List<string> Columns { get; } = new List<string>();

            public List<string> Parameters { get; } = new List<string>();

            public Dictionary<string, Object> ParameterValues { get; } = new Dictionary<string, object>();

            public abstract Object this[int row, int col] { get; }

            public TabularResult()
                : base(null)
            {
            }

            public string Source { get; set; }

            public int ItemCount { get; set; }

            /// <summary>
            /// Loads rows through the derived DoInitializeData, then lines up ParameterValues in
            /// Parameters order for Column; a parameter that received no value becomes null.
            /// </summary>
            public virtual void InitializeData(object value)
            {
                DoInitializeData(value);
                ParameterValuesArray = Parameters.Select(p => ParameterValues.ContainsKey(p) ? ParameterValues[p] : null).ToArray();
            }

            protected abstract void DoInitializeData(object value);

            public object[] ParameterValuesArray { get; private set; }

            /// <summary>
            /// The data loaded by the last Filter, kept by its cursor: another cursor on the same table loads its own
            /// </summary>
            public TabularResult Snapshot() => (TabularResult)MemberwiseClone();
        }
    }
}
