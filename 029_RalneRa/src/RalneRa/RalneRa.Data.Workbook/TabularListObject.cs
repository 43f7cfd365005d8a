/*
 * Exposes an Excel ListObject as a tabular source backed by a two-dimensional value array.
 * CreateColumns maps each list column to a RegularColumn bound to its array column index, then
 * appends a synthetic read-only column that yields each row's sheet address. GetData refreshes the
 * cached Address before reading the data body, and every row wraps the same array with its own
 * index. AddressColumn reads that cached Address, so addresses are valid only after GetData or a
 * save has set it. DoSaveChanges writes the tabular back through UpdateData, then refreshes the
 * address and resets the base state so the next read sees the written layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using ListColumn = Microsoft.Office.Interop.Excel.ListColumn;

namespace RalneRa.Data
{

    public class TabularListObject : TabularFromArrayStorage
    {
        private static readonly NLog.ILogger logger = NLog.LogManager.GetLogger("TabularListObject");
        /// <summary>
        /// Name of the synthetic address column; a list column with the same name, ignoring case,
        /// is renamed in CreateColumns.
        /// </summary>
        public const string AddressColumnName = "__address";
        private string name;
        private readonly ListObject listObject;

        /// <summary>
        /// Row storage that also exposes its zero-based index in the data body, which AddressColumn
        /// needs to compute the sheet row.
        /// </summary>
        private class ListRowStorage : Array2DRowStorage
        {
            public ListRowStorage(object[,] data, int rowIndex) : base(data, rowIndex)
            {
                RowIndex = rowIndex;
            }

            public int RowIndex { get; }
        }

        private class RegularColumn : ArrayStorageColumn
        {
            public override bool IsReadOnly { get; }
            /// <summary>
            /// Starts as a pass-through until SetType installs a coercing converter.
            /// </summary>
            private IMappedColumnValueConverter converter = new NopConverter();

            public RegularColumn(TabularListObject tabular, string name, int storageColumnIndex, Type type, bool isReadonly) : base(tabular, name, storageColumnIndex, type)
            {
                IsReadOnly = isReadonly;
            }

            /// <summary>
            /// Switches reads and writes to coerce between object and t, and updates the reported
            /// DataType to match.
            /// </summary>
            public void SetType(Type t)
            {
                converter = new CoerceTypeValueConverter(typeof(object),t);
                DataType = BaseDataType.FromBcl(t);
            }

            protected override void WritePayloadValue(IArrayRowStorage payload, object value)
            {
                // A boxed int is widened to double before conversion, so 5 is passed on as 5.0.
                if (value is int i)
                {
                    base.WritePayloadValue(payload, converter.ConvertBack((double)i));
                }
                else
                {
                    base.WritePayloadValue(payload, converter.ConvertBack(value));
                }
            }

            /// <summary>
            /// Excel cell error codes, which arrive from the value array as boxed ints.
            /// </summary>
            private enum CVErrEnum
            {
                ErrDiv0 = -2146826281,
                ErrNA = -2146826246,
                ErrName = -2146826259,
                ErrNull = -2146826288,
                ErrNum = -2146826252,
                ErrRef = -2146826265,
                ErrValue = -2146826273,
            }
            protected override object ReadPayloadValue(IArrayRowStorage payload)
            {
                // Every int from the array is treated as an error code: division by zero and #NUM!
                // become NaN, any other int becomes null.
                var base_value = base.ReadPayloadValue(payload);
                if (base_value is int i_value)
                {
                    if (i_value == (Int32)CVErrEnum.ErrDiv0 || i_value == (Int32)CVErrEnum.ErrNum)
                    {
                        base_value = double.NaN;
                    }
                    else
                    {
                        base_value = null;
                    }
                }
                else if (base_value is string str_val)
                {
                    // Empty cells read as an empty string are reported as null.
                    if (str_val == string.Empty)
                    {
                        base_value = null;
                    }
                }
                return converter.Convert(base_value);
            }
        }

        /// <summary>
        /// Identity converter used until a column type is set.
        /// </summary>
        private class NopConverter : IMappedColumnValueConverter
        {
            public Type OriginalType => typeof(object);
            public Type DestinationType => typeof(object);
            public object Convert(object value)
            {
                return value;
            }

            public object ConvertBack(object value)
            {
                return value;
            }
        }

        /// <summary>
        /// Read-only string column that computes a cell range address for each row on demand.
        /// </summary>
        private class AddressColumn : PayloadColumnBase
        {
            private readonly TabularListObject tabular;
            public AddressColumn(TabularListObject tabular) : base(tabular, AddressColumnName, typeof(string), true)
            {
                this.tabular = tabular;
            }

            protected override object ReadPayloadValue(IArrayRowStorage payload)
            {
                // Reading the address from the underlying list object takes time
                // that's why we are caching it
                var tA = tabular.Address;
                if (payload is ListRowStorage lrs)
                {
                    // For example, a table range starting at sheet row 3 gives row index 0 the
                    // sheet row 4.
                    var row = tA.StartRow.Value + lrs.RowIndex + 1; // table header is thus skipped
                    // The address spans the table's full column width on that single row.
                    return new AddressInfo(tA.SheetName, row, row, tA.StartCol, tA.EndCol).ToString();
                }
                // Row storage other than ListRowStorage carries no index, so no address can be
                // built for it.
                return null;
            }

            /// <summary>
            /// Writes are ignored because the address is derived, not stored.
            /// </summary>
            protected override void WritePayloadValue(IArrayRowStorage payload, object value)
            {
            }
        }

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            var columnsC = new List<IPayloadColumn>();
            // Storage index counts list columns only; the address column added afterwards has no
            // array position.
            var i = 0;
            var hashSet = new HashSet<string>();
            // Columns are built in list order, so column i reads array column i of the data body.
            foreach (var listColumn in listObject.ListColumns.OfType<ListColumn>())
            {
                string name = listColumn.Name;
                if (string.Equals(name, AddressColumnName, StringComparison.OrdinalIgnoreCase))
                {
                    // The list column keeps its data but gets a new name through
                    // NumberedStringHelper with a "_{0}" pattern, so the synthetic address column
                    // keeps its reserved name.
                    name = NumberedStringHelper.Next(name + "_{0}", hashSet);
                }
                hashSet.Add(name);
                // Columns whose list column has a formula are marked read-only.
                columnsC.Add(new RegularColumn(this, name, i++, typeof(object), listColumn.HasFormula()));
            }

            columnsC.Add(new AddressColumn(this));

            return new ColumnsCollection<IPayloadColumn>(columnsC);
        }

        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(CreateColumns());
        }

        public TabularListObject(ListObject listObject)
        {
            this.listObject = listObject;
            name = listObject.Name;
            // A table with no data body (DataBodyRange null) gives an estimate of 0.
            RowCountEstimate = listObject.DataBodyRange?.Rows.Count ?? 0;
        }

        public override string Name => name;

        public RalneRa.Tools.Excel.AddressInfo Address { get; private set; }
        internal bool IsSaving { get; private set; }

        protected override IEnumerable<IArrayRowStorage> GetData()
        {
            // The address is refreshed first because AddressColumn reads it while these rows are
            // enumerated.
            ResetAddress();
            var array = listObject.DataBodyRange.GetData();
            // A null array yields no rows; ToArray builds all row wrappers up front over the one
            // shared array.
            return Enumerable.Range(0, array?.GetLength(0) ?? 0).Select(i => new ListRowStorage(array, i)).ToArray();
        }

        private void ResetAddress()
        {
            this.Address = this.listObject.Range.GetAddressInfo();
        }

        protected override Task<IEnumerable<IArrayRowStorage>> GetDataAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(GetData());
        }

        protected override void DoSaveChanges(ITabularDiff diff)
        {
            // An empty diff skips the workbook write and leaves the address and base state
            // untouched.
            if (!diff.HasChanges())
            {
                return;
            }
            // Set for the duration of the write and cleared in finally, even when UpdateData
            // throws.
            IsSaving = true;
            try
            {
                listObject.UpdateData(this);
                ResetAddress();
                // Reset after the address refresh, so reloaded rows compute addresses from the
                // table's new extent.
                base.Reset();
            }
            catch (Exception e)
            {
                logger.Error(e, $"Failed to save data to ListObject '{name}'!");
                // The failure is logged and rethrown unchanged to the caller.
                throw;
            }
            finally
            {
                IsSaving = false;
            }
        }

        protected override Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress)
        {
            // Runs synchronously and returns an already-completed task; the progress observer is
            // unused.
            DoSaveChanges(tabularDiff);
            return Task.CompletedTask;
        }

        public override long? RowCountEstimate { get; }
    }
}
