/*
 * Wraps a sequence of string-keyed dictionaries as a tabular source. Its columns are the union of
 * all keys found across the dictionaries, and each column reads and writes its own key in a row's
 * dictionary. Data is the stored sequence returned as it is, and the async variants wrap the
 * synchronous results in completed tasks. Saving changes completes without further work, and
 * adding rows throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public class TabularFromDicts : TabularBase<IDictionary<string, object>>
    {
        readonly string name;
        readonly IEnumerable<IDictionary<string, object>> values;

        public TabularFromDicts(string name, IEnumerable<IDictionary<string, object>> values)
        {
            this.name = name;
            this.values = values;
        }

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            // Distinct keeps first-seen order, so dictionaries {a,b} and {b,c} give columns a, b,
            // c; the whole sequence is enumerated here to collect keys.
            string[] names = values.SelectMany(d => d.Keys).Distinct().ToArray();
            var columns = names.Select(k => new PayloadColumnDict(this, k)).ToArray();
            // Column names are matched ordinally, so "Id" and "id" become two separate columns.
            return new ColumnsCollection<IPayloadColumn>(columns, StringComparer.Ordinal);
        }

        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(CreateColumns());
        }
        public override string Name => name;
        protected override IEnumerable<IDictionary<string, object>> GetData()
        {
            return values;
        }

        protected override Task<IEnumerable<IDictionary<string, object>>> GetDataAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(GetData());
        }

        protected override void DoSaveChanges(ITabularDiff diff)
        {
            
        }

        protected override Task DoSaveChangesAsync(ITabularDiff diff, IProgressObserver progress)
        {
            return Task.CompletedTask;
        }

        protected override IDictionary<string, object> CreateNewItem(int index)
        {
            throw new NotSupportedException("This tabular does not support adding new items");
        }

        protected class PayloadColumnDict: PayloadColumnBase
        {
            readonly string key;

            public PayloadColumnDict(TabularBase<IDictionary<string, object>> tabular, string key):
                base(tabular, key, typeof(object), false)
            {
                this.key = key;
            }

            protected override object ReadPayloadValue(IDictionary<string, object> payload)
            {
                object value;
                // A row whose dictionary lacks the key reads as null rather than failing, so
                // sparse dictionaries still fill every column.
                return payload.TryGetValue(key, out value) ? value : null;
            }

            protected override void WritePayloadValue(IDictionary<string, object> payload, object value)
            {
                // The indexer adds the key when absent and overwrites it otherwise.
                payload[key] = value;
            }


        }
    }
}
