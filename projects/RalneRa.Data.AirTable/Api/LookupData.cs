using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data.AirTable.Api
{
    /// <summary>
    /// The values of the fields that linked records are shown by (a linked table's primary field), loaded for all records
    /// of the linked tables, to turn record ids into values and back.
    /// </summary>
    public class LookupData
    {
        private readonly AirtableClient client;
        private readonly string baseId;
        private readonly Dictionary<string, HashSet<string>> lookupFields = new Dictionary<string, HashSet<string>>();
        private Dictionary<string, List<AirtableRecord>> records = new Dictionary<string, List<AirtableRecord>>();

        public LookupData(AirtableClient client, string baseId)
        {
            this.client = client;
            this.baseId = baseId;
        }

        public void AddLookupField(string tableId, string fieldId)
        {
            if (!lookupFields.TryGetValue(tableId, out var fields))
                lookupFields[tableId] = fields = new HashSet<string>();
            fields.Add(fieldId);
        }

        public void Load() => LoadAsync(CancellationToken.None).GetAwaiter().GetResult();

        public async Task LoadAsync(CancellationToken cancellationToken)
        {
            var loaded = new Dictionary<string, List<AirtableRecord>>();
            foreach (var table in lookupFields)
                loaded[table.Key] = await LoadTableAsync(table.Key, cancellationToken).ConfigureAwait(false);
            records = loaded;
        }

        private async Task<List<AirtableRecord>> LoadTableAsync(string tableId, CancellationToken cancellationToken)
        {
            var tableRecords = new List<AirtableRecord>();
            string offset = null;
            do
            {
                var page = await client.ListRecords(baseId, tableId, cancellationToken, offset: offset, fields: lookupFields[tableId],
                    returnFieldsByFieldId: true).ConfigureAwait(false);
                tableRecords.AddRange(page.Records);
                offset = page.Offset;
            } while (offset != null);
            return tableRecords;
        }

        // a table added after the last load (the rows of a table can be read before its columns are made) loads on first use
        private List<AirtableRecord> Records(string tableId)
        {
            if (!records.TryGetValue(tableId, out var tableRecords))
                records[tableId] = tableRecords = LoadTableAsync(tableId, CancellationToken.None).GetAwaiter().GetResult();
            return tableRecords;
        }

        public HashSet<object> ListValues(string tableId, string fieldId) =>
            Records(tableId).Select(r => r.GetField<object>(fieldId)).Where(v => v != null).ToHashSet();

        public object LookupValue(string tableId, string recordId, string fieldId) =>
            Records(tableId).FirstOrDefault(r => r.Id == recordId)?.GetField<object>(fieldId) ?? recordId;

        public string LookupId(string tableId, string value, string fieldId) =>
            Records(tableId).FirstOrDefault(r => r.GetField<object>(fieldId)?.ToString() == value)?.Id
            ?? throw new KeyNotFoundException($"No record of table {tableId} has the value '{value}'");
    }
}
