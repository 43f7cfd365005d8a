/*
 * Exposes a DataTable as a tabular source, with each DataColumn as a payload column and each
 * DataRow as a payload. Columns and rows are built synchronously, and the async overrides only
 * wrap those results in completed tasks. Saving changes throws NotSupportedException in both the
 * sync and async forms. Cell reads turn DBNull into null, while writes go straight into the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    public class TabularFromDataTable : TabularBase<DataRow>
    {
        readonly DataTable dt;

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            // Columns are created in the order of dt.Columns, and each one keeps a reference back
            // to this tabular.
            return new ColumnsCollection<IPayloadColumn>(
                dt.Columns.OfType<DataColumn>().Select(c =>new PayloadColumnDT(this, c))
            );
        }

        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(CreateColumns());
        }

        public TabularFromDataTable(DataTable dt)
        {
            this.dt = dt;
        }

        public override string Name => dt.TableName;
        protected override IEnumerable<DataRow> GetData()
        {
            return dt.Rows.OfType<DataRow>();
        }

        protected override Task<IEnumerable<DataRow>> GetDataAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(GetData());
        }

        protected override void DoSaveChanges(ITabularDiff diff)
        {
            throw new NotSupportedException();
        }

        protected override Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress)
        {
            throw new NotSupportedException();
        }
        class PayloadColumnDT:PayloadColumnBase
        {
            readonly DataColumn dataColumn;

            public PayloadColumnDT(TabularBase<DataRow> tabular, DataColumn dataColumn):
                base(tabular, dataColumn.ColumnName, dataColumn.DataType, false)
            {
                this.dataColumn = dataColumn;
            }

            protected override object ReadPayloadValue(DataRow payload)
            {
                var value = payload[dataColumn];
                // Empty cells hold DBNull.Value, so this maps them to null for callers.
                if (value == DBNull.Value)
                    value = null;
                return value;
            }

            protected override void WritePayloadValue(DataRow payload, object value)
            {
                // The value is written straight to the DataRow, which changes the wrapped table
                // itself.
                payload[dataColumn] = value;
            }
        }
    }
}
