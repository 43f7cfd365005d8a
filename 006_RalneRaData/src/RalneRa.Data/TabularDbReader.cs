/*
 * Wraps a DbDataReader as a tabular result. Columns come from the reader's field names and types.
 * Rows are read in one pass into a list of object arrays with one slot per field, and each column
 * reads and writes its own slot by field index. After the rows, the remaining result sets are
 * stepped through only to log their affected-row counts. Both save methods do nothing, so edits
 * are not written back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using NLog;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Data
{
    /// <summary>
    /// Tabular implementation for executing SQL. Uses internally a DbDataReader instance.
    /// </summary>
    public class TabularDbReader : TabularBase<object[]>
    {
        private DbDataReader reader;
        private string name;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">Configured DbDataReader.</param>
        /// <param name="tableName">Name of the table.</param>
        public TabularDbReader(DbDataReader reader, string tableName = null)
        {
            this.reader = reader;
            // Without a table name, the name is built from the current tick count.
            this.name = tableName ?? $"Result_{DateTime.Now.Ticks}";
        }

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            return DoCreateColumns(reader);
        }

        /// <summary>
        /// Builds the columns synchronously, exactly as CreateColumns does. Nothing here is
        /// awaited.
        /// </summary>
        protected override async Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return DoCreateColumns(reader);
        }

        private ColumnsCollection<IPayloadColumn> DoCreateColumns(DbDataReader reader)
        {
            List<IPayloadColumn> columns = new List<IPayloadColumn>();
            List<string> names = new List<string>();

            for (int i = 0; i < reader.FieldCount; i++)
            {
                string colName = reader.GetName(i);
                // The name is passed with a "name{0}" pattern and the list of names used so far.
                // This lets repeated field names, such as two Id columns from a join, be given
                // distinct names.
                colName = NumberedStringHelper.Next(colName, colName + "{0}", names, force: false);
                names.Add(colName);

                Type dataType = reader.GetFieldType(i);
                // A field the provider cannot map to a .NET type ends the whole column build with
                // NotSupportedException.
                if (dataType == null)
                {
                    throw new NotSupportedException($"Column {colName} uses an unsupported data type");
                }

                // The column type goes through ToNullable because any cell can hold null: GetData
                // turns DBNull into null.
                dataType = dataType.ToNullable();
                // Passing i ties the column to slot i of each row array built in GetData.
                columns.Add(new FieldPayloadColumn(this, colName, dataType, i));
            }

            return new ColumnsCollection<IPayloadColumn>(columns);
        }

        public override string Name => name;

        public void SetName(string name)
        {
            this.name = name;
        }

        private class FieldPayloadColumn : PayloadColumnBase
        {
            private readonly int index;

            public FieldPayloadColumn(TabularBase<object[]> tabular, string name, Type type, int index, bool isHidden = false) : base(tabular, name, type, isHidden)
            {
                this.index = index;
            }

            protected override object ReadPayloadValue(object[] payload)
            {
                // The payload is one row array from GetData, and index is the field position the
                // column was created with.
                return payload[index];
            }

            protected override void WritePayloadValue(object[] payload, object value)
            {
                payload[index] = value;
            }
        }

        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        protected override IEnumerable<object[]> GetData()
        {
            var data = new List<object[]>();

            // Reads every row of the current result set into memory. The reader is forward-only,
            // so a second call finds no rows left.
            while (reader.Read())
            {
                var itemValues = new object[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    var val = reader.GetValue(i);
                    // DBNull becomes null, so the rows never hold DBNull.Value.
                    if (val == DBNull.Value || val == null)
                    {
                        val = null;
                    }

                    itemValues[i] = val;
                }

                data.Add(itemValues);
            }


            // The do-while checks RecordsAffected before the first NextResult. Later result sets
            // are only advanced through, never read. A value of -1 means no count applies, as with
            // a plain SELECT.
            do
            {
                if (reader.RecordsAffected != -1)
                {
                    logger.Info($"{reader.RecordsAffected} rows affected");
                }
            }
            while (reader.NextResult());

            return data;
        }

        protected override async Task<IEnumerable<object[]>> GetDataAsync(IProgressObserver progressObserver)
        {
            var data = new List<object[]>();

            // Reads honour the progress observer's cancellation token. Otherwise this follows the
            // same steps as GetData.
            while (await reader.ReadAsync(progressObserver.CancellationToken))
            {
                var itemValues = new object[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    var val = await reader.GetFieldValueAsync<object>(i, progressObserver.CancellationToken);
                    if (val == DBNull.Value || val == null)
                    {
                        val = null;
                    }

                    itemValues[i] = val;
                }

                data.Add(itemValues);
            }


            do
            {
                if (reader.RecordsAffected != -1)
                {
                    logger.Info($"{reader.RecordsAffected} rows affected");
                }
            }
            while (reader.NextResult());

            return data;
        }

        /// <summary>
        /// Empty, so SaveChanges leaves the database untouched whatever the diff holds.
        /// </summary>
        protected override void DoSaveChanges(ITabularDiff diff)
        {
        }

        protected override Task DoSaveChangesAsync(ITabularDiff diff, IProgressObserver progress)
        {
            return Task.CompletedTask;
        }
    }
}
