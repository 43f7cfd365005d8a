using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    public class TabularFrom2DArray : TabularFromArrayStorage
    {
        private readonly string name;
        private readonly object[,] data;
        private readonly KeyValuePair<string, Type>[] columns;
        private readonly int firstRow;

        public TabularFrom2DArray(string name, object[,] data, Dictionary<string, Type> columnNamesAndTypes)
        {
            this.name = name;
            this.data = data;
            this.columns = columnNamesAndTypes.ToArray();
        }

        public TabularFrom2DArray(string name, object[,] data, IEnumerable<string> columnNames)
            : this(name, data, columnNames.ToDictionary(c => c, c => typeof(object)))
        {
        }

        public TabularFrom2DArray(string name, object[,] data)
            : this(name, data, Enumerable.Range(0, data.GetLength(1)).Select(c => Convert.ToString(data[data.GetLowerBound(0), data.GetLowerBound(1) + c])))
        {
            firstRow = 1;
        }

        public override string Name => name;

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            return new ColumnsCollection<IPayloadColumn>(columns.Select((c, i) => new ArrayStorageColumn(this, c.Key, i, c.Value)));
        }

        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(CreateColumns());
        }

        protected override IEnumerable<IArrayRowStorage> GetData()
        {
            return Enumerable.Range(firstRow, data.GetLength(0) - firstRow).Select(i => new Array2DRowStorage(data, i)).ToArray();
        }

        protected override Task<IEnumerable<IArrayRowStorage>> GetDataAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(GetData());
        }

        protected override void DoSaveChanges(ITabularDiff diff)
        {
        }

        protected override Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress)
        {
            return Task.CompletedTask;
        }
    }
}
