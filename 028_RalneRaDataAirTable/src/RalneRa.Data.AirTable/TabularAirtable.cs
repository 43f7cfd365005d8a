/*
 * Exposes one Airtable table as a tabular source of AirtableRecord payloads. CreateColumns turns
 * each field description into a column object that reads and writes the record's Fields dictionary
 * by field id. GetData or GetDataAsync pages through the table's records and then loads the shared
 * LookupData cache. DoSaveChanges or DoSaveChangesAsync push a diff back as batched inserts, then
 * per-record updates, then deletes. Link columns register their linked table's primary field in
 * LookupData when they are built, which is how that cache knows what to load. FilterFormula and
 * the optional field id list narrow which records and fields are fetched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalneRa.Apps.Contract;
using RalneRa.Data.AirTable.Api;
using RalneRa.Tools;

namespace RalneRa.Data.AirTable
{
    public class TabularAirtable : TabularBase<AirtableRecord>
    {
        private readonly AirtableClient client;
        private readonly string baseId;
        private readonly AirTableTableInfo tableInfo;
        /// <summary>
        /// Keyed by table id so LinkColumn can find a linked table's primary field; a repeated id
        /// makes ToDictionary throw in the constructor.
        /// </summary>
        private readonly Dictionary<string, AirTableTableInfo> visibleTables;
        /// <summary>
        /// When null, every field of the table becomes a column and ListRecords gets no field
        /// restriction; otherwise both are limited to these ids.
        /// </summary>
        private readonly IEnumerable<string> fieldIds;

        /// <summary>
        /// One cache shared by every LinkColumn of this table: columns add lookup fields to it, and
        /// data loading fills it after the records arrive.
        /// </summary>
        private LookupData lookupData;

        public TabularAirtable(
            AirtableClient client,
            string baseId,
            AirTableTableInfo airTableBaseInfo,
            IReadOnlyCollection<AirTableTableInfo> visibleTables,
            IEnumerable<string> fieldIds = null)
        {
            this.client = client;
            this.baseId = baseId;
            this.tableInfo = airTableBaseInfo;
            this.visibleTables = visibleTables.ToDictionary(t => t.Id, t => t);
            this.fieldIds = fieldIds;

            this.lookupData = new LookupData(client, baseId);
        }

        /// <summary>
        /// Shows a single-collaborator field as the collaborator's email, and writes back an object
        /// carrying only an email.
        /// </summary>
        class CollaboratorColumn : PayloadColumnBase, IAirTableColumn
        {
            private FieldInfo col;

            public override bool IsReadOnly => false;

            public CollaboratorColumn(TabularAirtable tabular, FieldInfo col)
            : base(tabular, col.Name, typeof(string), false)
            {
                this.col = col;
            }

            string IAirTableColumn.Id => col.Id;

            protected override object ReadPayloadValue(AirtableRecord payload)
            {
                // The stored value is read as the local CollaboratorInfo shape, and only its email
                // is returned.
                var data = payload.GetField<CollaboratorInfo>(col.Id);
                if (data != null)
                {
                    return data.email;
                }
                return null;
            }

            protected override void WritePayloadValue(AirtableRecord payload, object value)
            {
                var s = value?.ToString();
                // Blank or whitespace-only input writes null, clearing the field; otherwise the
                // trimmed text is wrapped as an anonymous object with a single email property.
                payload.Fields[col.Id] = string.IsNullOrWhiteSpace(s) ? null : (object)new { email = s.Trim() };
            }

            class CollaboratorInfo
            {
                public string id { get; set; }
                public string name { get; set; }
                public string email { get; set; }
            }
        }

        /// <summary>
        /// Shows a multi-collaborator field as emails joined by "; " and parses the same format
        /// back when writing.
        /// </summary>
        class CollaboratorsColumn : PayloadColumnBase, IAirTableColumn
        {
            private FieldInfo col;

            public override bool IsReadOnly => false;

            public CollaboratorsColumn(TabularAirtable tabular, FieldInfo col)
            : base(tabular, col.Name, typeof(string), false)
            {
                this.col = col;
            }

            string IAirTableColumn.Id => col.Id;

            protected override object ReadPayloadValue(AirtableRecord payload)
            {
                var data = payload.GetField<IEnumerable<CollaboratorInfo>>(col.Id);
                if (data != null)
                {
                    return string.Join("; ", data.Select(x => x.email));
                }
                return null;
            }

            protected override void WritePayloadValue(AirtableRecord payload, object value)
            {
                var s = (value?.ToString()) ?? "";
                // Splits on ';', trims, and drops empty pieces, so "a; ;b;" yields two objects
                // with emails a and b. Null or empty input writes an empty list, clearing the
                // field.
                var collaborators = s.Split(new [] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
                    .Where(x => x.Length > 0).Select(x => (object)new { email = x }).ToList();

                payload.Fields[col.Id] = collaborators;
            }

            class CollaboratorInfo
            {
                public string id { get; set; }
                public string name { get; set; }
                public string email { get; set; }
            }
        }

        /// <summary>
        /// Shows linked record ids as the linked records' primary field values, and maps typed
        /// values back to ids through the shared LookupData.
        /// </summary>
        class LinkColumn : PayloadColumnBase, IAirTableColumn
        {
            private readonly FieldInfo field;
            private readonly LookupData lookupData;
            private readonly string primaryField;
            private readonly Lazy<HashSet<object>> allowedValues;

            public LinkColumn(TabularBase<AirtableRecord> tabular, FieldInfo field, Type type, LookupData lookupData,
                Dictionary<string, AirTableTableInfo> visibleTables)
                : base(tabular, field.Name, type, false)
            {
                this.field = field;
                this.lookupData = lookupData;
                // Indexing throws KeyNotFoundException if the linked table is absent from
                // visibleTables. Every table a link field points to must therefore be passed to
                // the TabularAirtable constructor.
                primaryField = visibleTables[field.Options.LinkedTableId].PrimaryFieldId;
                // Registering here is what makes the later LookupData load fetch this table's
                // primary field values.
                lookupData.AddLookupField(field.Options.LinkedTableId, primaryField);
                // Deferred until first use, so building columns does not read lookup values.
                allowedValues = new Lazy<HashSet<object>>(() => lookupData.ListValues(field.Options.LinkedTableId, primaryField));
            }

            string IAirTableColumn.Id => field.Id;

            protected override object ReadPayloadValue(AirtableRecord payload)
            {
                var data = payload.GetField<IEnumerable<string>>(field.Id);

                if (data == null)
                {
                    return null;
                }

                // Each linked record id is translated to its primary field value, so two ids come
                // out as "Alpha; Beta".
                return string.Join("; ", data.Select(id => lookupData.LookupValue(this.field.Options.LinkedTableId, id, primaryField)));
            }

            protected override void WritePayloadValue(AirtableRecord payload, object value)
            {
                // Typed names are checked against the primary values LookupData holds for the
                // linked table.
                var validOptions = GetSuggestedValues().ToHashSet();

                // A null value writes null. Otherwise the text is split on ';', and each trimmed
                // part must resolve to exactly one allowed value.
                var ids = value == null ? null : value.ToString().Split(new []{";"}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .Select(s =>
                    {
                        if (validOptions.Contains(s))
                        {
                            return s;
                        }

                        // Fallback is a case-insensitive substring match. With options Apple and
                        // Apricot, "ric" resolves to Apricot, while "ap" matches both and throws.
                        var candidates = validOptions.Where(o => o?.ToString().ToLower().Contains(s.ToLower()) ?? false).ToList();
                        if (candidates.Count == 1)
                        {
                            return candidates.Single();
                        }

                        throw new ArgumentException(
                            $"Unable to resolve lookup value {s} ({candidates.Count} candidates)");
                    })
                    .Cast<string>()
                    .Select(v => lookupData.LookupId(this.field.Options.LinkedTableId, v, primaryField))
                    .ToArray();
                // ToArray runs all resolution before this assignment. An unresolvable part
                // therefore aborts the whole write with ArgumentException and leaves Fields
                // unchanged. The stored values are record ids, not display text.
                payload.Fields[field.Id] = ids;
            }
            
            public override IEnumerable<object> GetSuggestedValues() => allowedValues.Value;
        }

        /// <summary>
        /// Read-only view of a lookup field: its values are joined with "; " using each value's
        /// ToString, and writes are refused.
        /// </summary>
        class LookupValueColumn : PayloadColumnBase, IAirTableColumn
        {
            private readonly FieldInfo col;

            public override bool IsReadOnly => true;

            public LookupValueColumn(TabularAirtable tabular, FieldInfo col)
                : base(tabular, col.Name, typeof(string), false)
            {
                this.col = col;
            }

            string IAirTableColumn.Id => col.Id;

            protected override object ReadPayloadValue(AirtableRecord payload)
            {
                var data = payload.GetField<IEnumerable<object>>(col.Id);
                if (data != null)
                {
                    return string.Join("; ", data);
                }
                return null;
            }

            protected override void WritePayloadValue(AirtableRecord payload, object value)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Shows the Airtable record id. It does not implement IAirTableColumn, so the save code
        /// never maps it to a field id.
        /// </summary>
        class RowIdColumn : PayloadColumnBase
        {
            public RowIdColumn(TabularBase<AirtableRecord> tabular)
                : base(tabular, "Id", typeof(string), false)
            {
            }

            public override bool IsReadOnly => true;

            protected override object ReadPayloadValue(AirtableRecord payload)
            {
                return payload.Id;
            }

            protected override void WritePayloadValue(AirtableRecord payload, object value)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Shows a multiple-select field as choice names joined by "; ".
        /// </summary>
        class TagsColumn : PayloadColumnBase, IAirTableColumn 
        {
            private readonly FieldInfo col;

            public override bool IsReadOnly => false;

            public TagsColumn(TabularAirtable tabular, FieldInfo col)
                : base(tabular, col.Name, typeof(string), false)
            {
                this.col = col;
            }

            string IAirTableColumn.Id => col.Id;

            protected override object ReadPayloadValue(AirtableRecord payload)
            {

                var data = payload.GetField<IEnumerable<string>>(col.Id);
                if (data != null)
                {
                    return string.Join("; ", data);
                }
                return null;
            }

            protected override void WritePayloadValue(AirtableRecord payload, object value)
            {
                var s = value?.ToString();
                // Null or empty input writes an empty array, clearing all selections.
                if (string.IsNullOrEmpty(s))
                {
                    payload.Fields[col.Id] = new string[0];
                    return;
                }
                // Each piece is trimmed and is not checked against the choices, so "a; b" is
                // stored as ["a","b"] whatever the field defines.
                var options = s.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
                payload.Fields[col.Id] = options;
            }

            /// <summary>
            /// Tags outside the field's choices are accepted, while GetSuggestedValues offers only
            /// the defined choice names.
            /// </summary>
            public override bool AllowNonSuggestedValues => true;

            public override IEnumerable<object> GetSuggestedValues() => col.Options.Choices.Select(c => c.Name);
        }

        /// <summary>
        /// Handles primitive fields and formula results. Values pass through the Fields dictionary
        /// as they are, except for date handling on read, and choice colors become a formatting
        /// map.
        /// </summary>
        class ValueColumn : PayloadColumnBase, IAirTableColumn, IFormattableColumn
        {
            private readonly FieldInfo col;
            private readonly bool isReadonly;

            public override bool IsReadOnly => isReadonly;

            public ValueColumn(TabularAirtable tabular, FieldInfo col, Type type, bool isReadonly) : base(tabular, col.Name, type, false)
            {
                this.col = col;
                this.isReadonly = isReadonly;
                // Marks the column as accepting empty cells, which matches a missing field reading
                // as null.
                Nullable = true;

                if (col.Options?.Choices != null)
                {
                    // Maps each choice name to a background color and a readable foreground color.
                    // Choices without a color get no entry, and duplicate choice names would make
                    // ToDictionary throw.
                    ColorMapping = col.Options.Choices
                        .Where(c => c.Color != null)
                        .ToDictionary(c => (object) c.Name, c =>
                        {
                            var color = ParseColor(c.Color);

                            return new ColorFormattingInfo(PickForegroundColor(color), color);
                        });
                }
            }

            private Color PickForegroundColor(Color backColor)
            {
                // Averages the RGB channels, and an average above 150 counts as a light background
                // with black text. For example, (200,200,100) averages 166.7, giving black;
                // (0,0,255) averages 85, giving white.
                return new int[] {backColor.R, backColor.G, backColor.B}.Average() > 150 ? Color.Black : Color.White;
            }

            private Color ParseColor(string airTableColorName)
            {
                // Splits a color name into a lowercase base, an optional capitalized qualifier and
                // an optional digit. For example, "blueLight2" gives color=blue, qualif=Light,
                // num=2.
                var m = Regex.Match(airTableColorName, @"(?'color'[a-z]+)(?'qualif'[A-Z][a-z]*)?(?'num'\d)?");
                if (m.Success)
                {
                    // The base word is resolved as a System.Drawing named color.
                    var res = Color.FromName(m.Groups["color"].Value);

                    // Light adds 0.2 and dark subtracts 0.2, while bright or any other qualifier
                    // leaves the adjustment at 0.
                    double lightnessAdjust = 0;
                    if (m.Groups["qualif"].Success)
                    {
                        switch (m.Groups["qualif"].Value.ToLower())
                        {
                            case "bright":
                                lightnessAdjust = 0;
                                break;
                            case "light":
                                lightnessAdjust = +0.2;
                                break;
                            case "dark":
                                lightnessAdjust = -0.2;
                                break;
                        }
                    }

                    // A trailing 2 multiplies the adjustment by 1.5, so blueLight2 ends at +0.3
                    // and blueDark2 at -0.3. Any other digit keeps it as is.
                    if (m.Groups["num"].Success)
                    {
                        switch (m.Groups["num"].Value)
                        {
                            case "2":
                                lightnessAdjust*= 1.5;
                                break;
                            case "1":
                                break;
                        }
                    }

                    // A name without a qualifier passes 0 to AdjustBrightness.
                    return res.AdjustBrightness(lightnessAdjust);
                }

                // Reached only when the name has no lowercase letter, because the regex may match
                // anywhere in the string.
                return Color.Black;
            }

            string IAirTableColumn.Id => col.Id;
            public Dictionary<object, ColorFormattingInfo> ColorMapping { get; }

            protected override object ReadPayloadValue(AirtableRecord payload)
            {
                // A field missing from the record reads as null rather than throwing.
                if (payload.Fields.TryGetValue(col.Id, out var value))
                {
                    // Convert.ToDateTime makes date fields yield a DateTime whatever type the
                    // value was deserialized as.
                    if (col.Type == "date")
                        value = Convert.ToDateTime(value);

                    if (value is DateTime dt)
                    {
                        // Rounds every DateTime to the nearest whole second by measuring from
                        // DateTime.MinValue, so 10:00:00.6 becomes 10:00:01.
                        value = DateTime.MinValue.AddSeconds(Math.Round((dt - DateTime.MinValue).TotalSeconds));
                    }

                    return value;
                }
                return null;
            }

            protected override void WritePayloadValue(AirtableRecord payload, object value)
            {
                // The value is stored exactly as given, with no conversion by this column.
                payload.Fields[col.Id] = value;
            }

            public override IEnumerable<object> GetSuggestedValues()
            {
                // Columns without choices suggest nothing.
                return col.Options?.Choices == null
                    ? (IEnumerable<object>)Array.Empty<object>()
                    : col.Options.Choices.Select(c => c.Name);
            }
        }

        /// <summary>
        /// Adds the Airtable field id to a column; the save code uses it to turn changed column
        /// names into field ids.
        /// </summary>
        interface IAirTableColumn : IPayloadColumn
        {
            string Id { get; }
        }

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            // The row id column comes first, followed by the field columns in the table's field
            // order.
            var cols = new List<IPayloadColumn>();
            cols.Add(new RowIdColumn(this));
            foreach (var f in tableInfo.Fields.Where(f => fieldIds == null || fieldIds.Contains(f.Id)))
            {
                // Primitive types map directly to a ValueColumn, whose .NET type comes from the
                // field options and whose read-only flag comes from the type descriptor.
                if (AirTablePrimitiveTypes.GetByAirtableTypeName(f.Type, out var type))
                {
                    cols.Add(new ValueColumn(this, f, type.GetDotNetTypeName(f.Options), type.IsReadonly));
                    continue;
                }


                // Any field type not handled by this switch gets no column, so it can be neither
                // seen nor edited.
                switch (f.Type)
                {
                    // Formula columns are always read-only and take their type from the formula's
                    // result. A formula with a non-primitive result gets no column.
                    case "formula":
                        if (AirTablePrimitiveTypes.GetByAirtableTypeName(f.Options.Result.Type, out var type2))
                        {
                            cols.Add(new ValueColumn(this, f, type2.GetDotNetTypeName(f.Options.Result.Options), true));
                        }

                        break;
                    case "multipleRecordLinks":
                        cols.Add(new LinkColumn(this, f, typeof(string), this.lookupData, this.visibleTables));
                        break;
                    // Lookup fields get a column only when their result type is primitive, though
                    // the column itself always exposes strings.
                    case "multipleLookupValues":
                        if (AirTablePrimitiveTypes.GetByAirtableTypeName(f.Options.Result.Type, out var type3))
                        {
                            cols.Add(new LookupValueColumn(this, f));
                        }

                        break;
                    case "multipleSelects":
                        cols.Add(new TagsColumn(this, f));
                        break;
                    case "multipleCollaborators":
                        cols.Add(new CollaboratorsColumn(this, f));
                        break;
                    case "singleCollaborator":
                        cols.Add(new CollaboratorColumn(this, f));
                        break;
                }
            }

            return new ColumnsCollection<IPayloadColumn>(cols.ToArray());
        }

        /// <summary>
        /// Column creation does no I/O, so the async variant just wraps the synchronous result.
        /// </summary>
        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(CreateColumns());
        }

        public override string Name => tableInfo.Name;

        /// <summary>
        /// Sent as filterByFormula on every page request, so it must be set before loading for it
        /// to take effect.
        /// </summary>
        public string FilterFormula { get; set; }

        protected override AirtableRecord CreateNewItem(int index)
        {
            // New rows start with an empty field map and no id; the insert pass later replaces the
            // payload with the created record.
            return new AirtableRecord { Fields = new Dictionary<string, object>() };
        }

        /// <summary>
        /// Applies a diff in three passes in a fixed order (inserts in batches, then updates, then
        /// deletes), blocking on each API task.
        /// </summary>
        protected override void DoSaveChanges(ITabularDiff diff)
        {
            int insertCount = diff.InsertedRows.Count();
            int updateCount = diff.UpdatedRows.Count();
            int deleteCount = diff.DeletedRows.Count();

            // Only IAirTableColumn columns are included. Two columns with the same name would make
            // ToDictionary throw.
            Dictionary<string, string> columnNameToFieldId = this.Columns.OfType<IAirTableColumn>().ToDictionary(p => p.Name, p => p.Id);

            {
                var recordsToInsert = diff.InsertedRows.Cast<PayloadRow>().ToArray();
                // Records are sent ten per request, so 23 new rows go out as batches of 10, 10 and
                // 3.
                var insertBatchSize = 10;
                int insertedCount = 0;

                while (true)
                {
                    var insertBatch = recordsToInsert.Skip(insertedCount).Take(insertBatchSize).ToArray();
                    if (insertBatch.Count() == 0)
                        break;

                    var insertResult = client.CreateMultipleRecords(this.baseId, tableInfo.Id, insertBatch.Select(ir => ir.Payload).ToArray()).Result;

                    // The response is matched to the batch by position, so the counts must agree
                    // before any payloads are swapped.
                    if (insertBatch.Count() != insertResult.Records.Count())
                        throw new InvalidOperationException("should never happen");

                    for (var i = 0; i < insertBatch.Count(); i++)
                    {
                        // Each row's payload becomes the created record, which carries the server
                        // id that later updates and deletes need.
                        insertBatch.ElementAt(i).Payload = insertResult.Records[i];
                    }

                    insertedCount += insertBatch.Length;

                    if (insertedCount >= recordsToInsert.Length)
                        break;
                }
            }

            {
                diff.UpdatedRows.Count();
                foreach (var r in diff.UpdatedRows)
                {
                    var payloadRow = r.Row as PayloadRow;
                    var recordId = payloadRow.Payload.Id;

                    var fields = new Fields();
                    // Only changed columns are sent. Their values are read from the row's payload,
                    // not from the change entry.
                    foreach (var change in r.Changes)
                    {
                        var fieldId = columnNameToFieldId[change.ColumnName];
                        var rawValue = payloadRow.Payload.Fields[fieldId];
                        fields.AddField(fieldId, rawValue);
                    }

                    // The returned record replaces the payload, so the row reflects what the
                    // server stored.
                    payloadRow.Payload = client.UpdateRecord(baseId, tableInfo.Id, fields, recordId).Result;
                }
            }

            {
                diff.DeletedRows.Count();
                foreach (var row in diff.DeletedRows)
                {
                    var payloadRow = ((PayloadRow)row);
                    // One delete request is sent per row, blocking on each.
                    this.client.DeleteRecord(baseId, this.Name, payloadRow.Payload.Id).Wait();
                }
            }
        }

        /// <summary>
        /// Follows the same three passes as DoSaveChanges, awaited with the observer's cancellation
        /// token. progress.Maximum counts every insert, update and delete. Completed requests are
        /// not rolled back if a later one fails or is cancelled.
        /// </summary>
        protected override async Task DoSaveChangesAsync(ITabularDiff diff, IProgressObserver progress)
        {
            int insertCount = diff.InsertedRows.Count();
            int updateCount = diff.UpdatedRows.Count();
            int deleteCount = diff.DeletedRows.Count();

            progress.Maximum = insertCount + updateCount + deleteCount;

            Dictionary<string, string> columnNameToFieldId = this.Columns.OfType<IAirTableColumn>().ToDictionary(p => p.Name, p => p.Id);

            {
                var recordsToInsert = diff.InsertedRows.Cast<PayloadRow>().ToArray();
                var insertBatchSize = 10;
                int insertedCount = 0;

                progress.CurrentOperation = $"Creating {recordsToInsert.Length} new rows...";

                while (true)
                {
                    var insertBatch = recordsToInsert.Skip(insertedCount).Take(insertBatchSize).ToArray();
                    if (insertBatch.Count() == 0)
                        break;

                    var insertResult = await client.CreateMultipleRecords(this.baseId, tableInfo.Id, insertBatch.Select(ir => ir.Payload).ToArray(), progress.CancellationToken);

                    if (insertBatch.Count() != insertResult.Records.Count())
                        throw new InvalidOperationException("should never happen");

                    for (var i = 0; i < insertBatch.Count(); i++)
                    {
                        insertBatch.ElementAt(i).Payload = insertResult.Records[i];
                    }

                    // Progress is set to the count inserted before this batch. With 23 inserts it
                    // reads 0, 10 and 20, and updates then continue from 20.
                    progress.CurrentProgress = insertedCount;

                    insertedCount += insertBatch.Length;
                    if (insertedCount >= recordsToInsert.Length)
                        break;
                }
            }

            {
                int updatedRows = 0;
                int totalRowsToUpdate = diff.UpdatedRows.Count();

                foreach (var r in diff.UpdatedRows)
                {
                    var payloadRow = r.Row as PayloadRow;
                    var recordId = payloadRow.Payload.Id;

                    var fields = new Fields();
                    foreach (var change in r.Changes)
                    {
                        var fieldId = columnNameToFieldId[change.ColumnName];
                        var rawValue = payloadRow.Payload.Fields[fieldId];
                        fields.AddField(fieldId, rawValue);
                    }

                    progress.CurrentOperation = $"Updating rows ({++updatedRows}/{totalRowsToUpdate})...";
                    // Each update and each delete advances progress by one, after the insert pass
                    // has left it where it stopped.
                    progress.CurrentProgress++;

                    payloadRow.Payload = await client.UpdateRecord(baseId, tableInfo.Id, fields, recordId, progress.CancellationToken);
                }
            }

            {
                var deletedRows = 0;
                var totalRowsToDelete = diff.DeletedRows.Count();
                foreach (var row in diff.DeletedRows)
                {
                    progress.CurrentOperation = $"Deleting rows ({++deletedRows}/{totalRowsToDelete})...";
                    progress.CurrentProgress++;
                    var payloadRow = ((PayloadRow)row);
                    await this.client.DeleteRecord(baseId, this.Name, payloadRow.Payload.Id, progress.CancellationToken);
                }
            }
        }

        /// <summary>
        /// Pages through all records, passing each response's Offset to the next request until none
        /// is returned. It then loads the lookup cache so link columns can translate ids.
        /// </summary>
        protected override IEnumerable<AirtableRecord> GetData()
        {
            var records = new List<AirtableRecord>();

            string offset = null;
            do
            {
                // Asking for fields by field id keys each record's Fields by id, which matches the
                // ids the columns read and write.
                var recordList = client.ListRecords(baseId, tableInfo.Id, offset: offset, fields: fieldIds, filterByFormula:FilterFormula,
                    returnFieldsByFieldId: true
                    ).Result;
                records.AddRange(recordList.Records);
                offset = recordList.Offset;
            } while (offset != null);


            // Loaded after the records, using whatever lookup fields the link columns have
            // registered.
            this.lookupData.Load();

            return records;
        }

        /// <summary>
        /// No count is known before paging through the table.
        /// </summary>
        public override long? RowCountEstimate => null;

        /// <summary>
        /// Uses the same paging as GetData, but honours cancellation and shows a running count in
        /// the progress text.
        /// </summary>
        protected override async Task<IEnumerable<AirtableRecord>> GetDataAsync(IProgressObserver progressObserver)
        {
            var records = new List<AirtableRecord>();

            progressObserver.CurrentOperation = "Loading rows...";

            string offset = null;
            do
            {
                var recordList = await client.ListRecords(baseId, tableInfo.Id, progressObserver.CancellationToken, offset: offset, fields: fieldIds, filterByFormula: FilterFormula,
                    returnFieldsByFieldId: true
                );
                records.AddRange(recordList.Records);
                offset = recordList.Offset;
                progressObserver.CurrentOperation = $"Loading rows... {records.Count} loaded so far";
            } while (offset != null);

            progressObserver.CurrentOperation = "Loading lookup data...";
            // Lookup loading also observes cancellation, so a cancel here discards the records
            // already fetched.
            await this.lookupData.LoadAsync(progressObserver.CancellationToken);

            return records;
        }
    }
}
