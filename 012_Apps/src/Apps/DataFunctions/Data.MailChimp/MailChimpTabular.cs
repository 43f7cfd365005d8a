/*
 * Exposes objects of type T from the MailChimp.Net library as a table and saves table edits back
 * through abstract add, update and delete calls. Columns come from property paths of T, narrowed
 * by FieldsToInclude. Each column reads and writes its cell by walking a chain of reflected
 * properties on the row's payload, and model collections and dictionaries appear as JSON text.
 * Saving turns each inserted or updated row into a nested dictionary keyed by JSON property names,
 * sends it, runs post-save actions and swaps in the returned object as the row's payload. Inserts
 * run first, then deletes, then updates.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using MailChimp.Net.Interfaces;
using MailChimp.Net.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data.MailChimp
{
    /// <summary>
    /// Subclasses supply the id column name, the root segment name and the three remote calls that
    /// take the nested dictionaries built during saving.
    /// </summary>
    public abstract class MailChimpTabular<T> : TabularBase<T>, IMailchimpTabular, ITabular, IEnumerable<ITabularRow>, IEnumerable
    {
        /// <summary>
        /// The column name joins the chain's property names with dots, so segments A then B give
        /// "A.B".
        /// </summary>
        protected sealed class PropertyNavigateColumn : PayloadColumnBase, IMailChimpColumn, IPayloadColumn, ITabularColumn
        {
            private readonly IEnumerable<PropertyInfo> segments;

            private readonly bool isReadonly;

            private readonly ITabularColumnTypeConverter additionalConverter;

            public override bool IsReadOnly => isReadonly;

            public PropertyNavigateColumn(TabularBase<T> tabular, IEnumerable<PropertyInfo> segments, Type type, bool isReadonly, ITabularColumnTypeConverter additionalConverter)
                : base(tabular, string.Join(".", segments.Select((PropertyInfo s) => s.Name)), type)
            {
                this.segments = segments;
                this.isReadonly = isReadonly;
                this.additionalConverter = additionalConverter;
            }

            /// <summary>
            /// Walks every segment but the last and keys each level by its JsonProperty name, so
            /// dict["a"]["b"] = value for JSON names "a" and "b". An existing nested dictionary is
            /// reused, so columns sharing a prefix fill one sub-dictionary. Each segment must carry
            /// a JsonPropertyAttribute.
            /// </summary>
            public Task WriteToUpdateDictAsync(Dictionary<string, object> dict, T member, List<Func<IMailChimpManager, T, Task>> postUploadAction, IProgressObserver progress)
            {
                Dictionary<string, object> currentDict = dict;
                foreach (PropertyInfo segment in segments.Take(segments.Count() - 1))
                {
                    string key = segment.GetCustomAttribute<JsonPropertyAttribute>().PropertyName;
                    object value;
                    if (currentDict.TryGetValue(key, out value))
                    {
                        if (value is Dictionary<string, object> dictVal)
                        {
                            currentDict = dictVal;
                            continue;
                        }
                        // A non-dictionary here means another column already stored a leaf value
                        // where this path needs a branch.
                        throw new InvalidOperationException("Nested elements must be dictionaries!");
                    }

                    Dictionary<string, object> newObj = new Dictionary<string, object>();
                    currentDict[key] = newObj;
                    currentDict = newObj;
                }

                // The value is taken from the row's payload, not from the diff, so the payload
                // must already hold the edited value.
                object obj = ReadValue(member);
                // Enums are sent as lowercase member names, so a member named Pending becomes
                // "pending".
                if (obj?.GetType().IsEnum == true)
                {
                    obj = obj.ToString().ToLower();
                }
                currentDict[segments.Last().GetCustomAttribute<JsonPropertyAttribute>().PropertyName] = obj;

                return Task.CompletedTask;
            }

            /// <summary>
            /// Returns null as soon as any link in the chain is null, so a missing nested object
            /// reads as an empty cell instead of throwing.
            /// </summary>
            protected override object ReadPayloadValue(T payload)
            {
                object currentObj = payload;

                foreach (PropertyInfo propertyInfo in segments)
                {
                    if (currentObj == null)
                    {
                        return null;
                    }
                    currentObj = propertyInfo.GetValue(currentObj);
                }

                // An empty string on a string property reads as null, so empty and missing values
                // look the same.
                if (object.Equals(currentObj, string.Empty) && segments.Last().PropertyType == typeof(string))
                {
                    currentObj = null;
                }

                // For JSON columns the converter serializes here. A null object therefore becomes
                // the text "null", not a null cell.
                currentObj = additionalConverter.From(currentObj);

                return currentObj;
            }

            /// <summary>
            /// Missing intermediate objects are created with their parameterless constructor, and
            /// only when the value is non-null.
            /// </summary>
            protected override void WritePayloadValue(T payload, object value)
            {
                object currentObject = payload;
                foreach (PropertyInfo propertyInfo in segments.Take(segments.Count() - 1))
                {
                    object newObject = propertyInfo.GetValue(currentObject);
                    if (newObject == null && value != null)
                    {
                        newObject = Activator.CreateInstance(propertyInfo.PropertyType);
                        propertyInfo.SetValue(currentObject, newObject);
                    }
                    currentObject = newObject;
                }
                PropertyInfo lastSegment = segments.Last();
                // Mirrors the read side, where an empty string on a string property is stored as
                // null.
                if (lastSegment.PropertyType == typeof(string) && object.Equals(value, string.Empty))
                {
                    value = null;
                }

                // For JSON columns this parses the edited text back to the property's declared
                // type before assigning it.
                value = additionalConverter.Back(value);
                lastSegment.SetValue(currentObject, value);
            }

            /// <summary>
            /// Used only for inserts. It skips null, an empty string and the CLR default of the
            /// column's type, so an int cell holding 0 or a bool cell holding false is left out of
            /// the new item's data.
            /// </summary>
            public bool ShouldSetForNewItems(object value)
            {
                return value != null && !object.Equals(value, string.Empty) && !object.Equals(value, DataType.BclType.GetDefaultValue());
            }
        }

        /// <summary>
        /// Names the column holding the remote id. Saving fails without it, and updates may not
        /// change it.
        /// </summary>
        public abstract string IdColumnName { get; }

        protected abstract Task<T> DoUpdateItemAsync(string id, Dictionary<string, object> updateData, CancellationToken cancellationToken);

        protected abstract Task<T> DoAddItemAsync(Dictionary<string, object> data, CancellationToken cancellationToken);

        protected abstract Task DoDeleteItemAsync(string id, CancellationToken cancellationToken);

        public abstract string RootSegmentName { get; }

        public override long? RowCountEstimate => null;

        protected IMailChimpManager Manager { get; }

        /// <summary>
        /// A filter expression over property paths. The constructor defaults it to RootSegmentName,
        /// and it must be set before columns are created.
        /// </summary>
        public string FieldsToInclude { get; set; }

        /// <summary>
        /// Every field is writable by default. Subclasses mark fields read-only per field.
        /// </summary>
        protected virtual bool IsReadonly(FieldMap field)
        {
            return false;
        }

        /// <summary>
        /// Shows a complex property as JSON text and parses edited text back into the property's
        /// type.
        /// </summary>
        private class ComplexColumnJsonConverter : ITabularColumnTypeConverter
        {
            private readonly Type columnType;

            public bool Priority => true;

            public ComplexColumnJsonConverter(Type columnType)
            {
                this.columnType = columnType;
            }

            public object From(object value)
            {
                return JsonConvert.SerializeObject(value);
            }

            public object Back(object value)
            {
                try
                {
                    return JsonConvert.DeserializeObject((string)value, columnType);
                }
                catch (Exception inner)
                {
                    // Wraps a parse failure with the target type name and the offending text.
                    throw new ArgumentException(string.Format("Failed to deserialize to type {0}. Value was: {1}", columnType.Name, value), inner);
                }
            }
        }

        /// <summary>
        /// Chooses the column kind from the last property in the chain. Arrays and generic
        /// enumerables whose element type shares Campaign's namespace become JSON columns, and so
        /// does any Dictionary&lt;,&gt;. Other arrays and generics, such as string[] or
        /// List&lt;string&gt;, are rejected and get no column. Scalars, strings, enums and
        /// Nullable&lt;&gt; become plain columns.
        /// </summary>
        protected virtual bool TryCreateColumn(IEnumerable<PropertyInfo> propertyInfos, bool isReadonly, List<IMailChimpColumn> columns)
        {
            bool isSerialized = false;

            PropertyInfo partToSerialize = propertyInfos.Last();

            if (partToSerialize.PropertyType.IsArray)
            {
                if (partToSerialize.PropertyType.GetElementType().Namespace == typeof(Campaign).Namespace)
                {
                    isSerialized = true;
                }
                else
                {
                    return false;
                }
            }

            if (partToSerialize.PropertyType.IsGenericType && partToSerialize.PropertyType.GetGenericTypeDefinition() != typeof(Nullable<>))
            {
                if (partToSerialize.PropertyType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    isSerialized = true;
                }
                else if (partToSerialize.PropertyType.GetInterfaces().Prepend(partToSerialize.PropertyType).Where(delegate (Type i)
                {
                    if (i.IsGenericType)
                    {
                        return i.GetGenericTypeDefinition() == typeof(IEnumerable<>);
                    }
                    return false;
                }).Any((Type y) => y.GenericTypeArguments.Single().Namespace == typeof(Campaign).Namespace))
                {
                    isSerialized = true;
                }
                else
                {
                    return false;
                }
            }

            // JSON columns are typed string because their cells hold serialized text.
            PropertyNavigateColumn col = (isSerialized ? new PropertyNavigateColumn(this, propertyInfos, typeof(string), isReadonly, new ComplexColumnJsonConverter(partToSerialize.PropertyType)) : new PropertyNavigateColumn(this, propertyInfos, partToSerialize.PropertyType, isReadonly, new PassthroughConverter()));
            columns.Add(col);

            return true;
        }

        /// <summary>
        /// Refused because every remote call is asynchronous.
        /// </summary>
        protected sealed override void DoSaveChanges(ITabularDiff diff)
        {
            throw new NotSupportedException("Changes can only be saved asynchronously.");
        }

        protected sealed override async Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress)
        {
            // Every inserted, deleted and updated row advances progress by one, so the maximum is
            // their total.
            int rowsCount = tabularDiff.InsertedRows.Count() + tabularDiff.UpdatedRows.Count() + tabularDiff.DeletedRows.Count();
            progress.CurrentOperation = "Saving data to Mailchimp...";
            progress.Maximum = rowsCount;
            progress.CurrentProgress = 0.0;
            HashSet<string> readonlyColumnNames = Columns.Where((ITabularColumn c) => c.IsReadOnly).Select((ITabularColumn c) => c.Name).ToHashSet();
            // Without the id column, deleted and updated rows can't be matched to remote items.
            if (!Columns.HasColumn(IdColumnName))
            {
                throw new InvalidOperationException("Can't update this table! The table doesn't have the " + IdColumnName + " column so local rows can't be linked to remote rows.");
            }
            // Checked before any remote call, so a diff touching the id or any read-only column
            // sends nothing at all.
            if (tabularDiff.UpdatedRows.SelectMany((IRowDiff upd) => upd.Changes).Any((RowChange ch) => ch.ColumnName == IdColumnName || readonlyColumnNames.Contains(ch.ColumnName)))
            {
                throw new InvalidOperationException("Cannot update " + IdColumnName + " column. This column is readonly!");
            }
            int insertedRows = 0;
            int totalRowsToInsert = tabularDiff.InsertedRows.Count();
            foreach (ITabularRow inserted in tabularDiff.InsertedRows)
            {
                List<Func<IMailChimpManager, T, Task>> postSaveActions = new List<Func<IMailChimpManager, T, Task>>();
                Dictionary<string, object> updateData = new Dictionary<string, object>();
                // Rows must be PayloadRow, so that their payload can be read and then replaced.
                PayloadRow payloadRow = (PayloadRow)inserted;
                T member = payloadRow.Payload;
                // The id column is left out of inserts, along with read-only columns and cells
                // that ShouldSetForNewItems rejects.
                foreach (var item in (from c in Columns.OfType<IMailChimpColumn>()
                                      where ((ITabularColumn)c).Name != IdColumnName
                                      select new { column = c, rowValue = inserted[(ITabularColumn)c] } into x
                                      where !((ITabularColumn)x.column).IsReadOnly && x.column.ShouldSetForNewItems(x.rowValue)
                                      select x).ToList())
                {
                    await item.column.WriteToUpdateDictAsync(updateData, member, postSaveActions, progress);
                }
                // A new Member with no status gets "subscribed" by default.
                if (typeof(T) == typeof(Member) && !updateData.ContainsKey("status"))
                {
                    updateData["status"] = "subscribed";
                }
                insertedRows++;
                progress.CurrentOperation = $"Uploading new row ({insertedRows}/{totalRowsToInsert})...";
                // The created object comes back from the remote call. Post-save actions receive
                // it, and it replaces the payload, so the row picks up server-assigned fields such
                // as the id.
                T memberUpdated = await DoAddItemAsync(updateData, progress.CancellationToken);
                foreach (Func<IMailChimpManager, T, Task> task in postSaveActions)
                {
                    await task(Manager, memberUpdated);
                }
                payloadRow.Payload = memberUpdated;
                progress.CurrentProgress++;
            }
            foreach (ITabularRow deleted in tabularDiff.DeletedRows)
            {
                // The id is read from the deleted row's own cell.
                string id = deleted.Get<string>(IdColumnName);
                await DoDeleteItemAsync(id, progress.CancellationToken);
                progress.CurrentProgress++;
            }
            foreach (IRowDiff update in tabularDiff.UpdatedRows)
            {
                List<Func<IMailChimpManager, T, Task>> postSaveActions = new List<Func<IMailChimpManager, T, Task>>();
                Dictionary<string, object> updateData = new Dictionary<string, object>();
                PayloadRow payloadRow = (PayloadRow)update.Row;
                T member = payloadRow.Payload;
                // Only changed columns go into the update data. The read-only guard mirrors the
                // earlier check.
                foreach (RowChange rowChange in update.Changes)
                {
                    IMailChimpColumn col = (IMailChimpColumn)Columns[rowChange.ColumnName];
                    if (!((ITabularColumn)col).IsReadOnly)
                    {
                        await col.WriteToUpdateDictAsync(updateData, member, postSaveActions, progress);
                    }
                }
                string id = update.Row.Get<string>(IdColumnName);
                progress.CurrentOperation = "Updating data for row with id " + id + "...";
                T memberUpdated = await DoUpdateItemAsync(id, updateData, progress.CancellationToken);
                foreach (Func<IMailChimpManager, T, Task> task2 in postSaveActions)
                {
                    await task2(Manager, memberUpdated);
                }
                payloadRow.Payload = memberUpdated;
                progress.CurrentProgress++;
            }
        }

        /// <summary>
        /// The constructor reads the abstract RootSegmentName before any subclass constructor body
        /// has run, so overrides must not depend on subclass constructor state.
        /// </summary>
        public MailChimpTabular(IMailChimpManager mailChimpManager)
        {
            Manager = mailChimpManager;
            FieldsToInclude = RootSegmentName;
        }

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            List<IMailChimpColumn> columns = new List<IMailChimpColumn>();
            // Property paths of T under the root name come from FieldMap and are narrowed by
            // FieldsToInclude.
            IEnumerable<FieldMap> propPaths = FieldMap.Map(RootSegmentName, typeof(T)).FilterByExpression(FieldsToInclude);
            foreach (FieldMap path in propPaths)
            {
                // The result is ignored, so paths with unsupported collection types silently
                // produce no column.
                TryCreateColumn(path.PropertySegments, IsReadonly(path), columns);
            }
            return new ColumnsCollection<IPayloadColumn>(columns);
        }

        /// <summary>
        /// Column creation needs no I/O, so the synchronous result is wrapped in a completed task.
        /// </summary>
        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(CreateColumns());
        }

        /// <summary>
        /// The save logic relies on this contract. It writes a member's payload value into the
        /// nested update dictionary and filters cells for new items.
        /// </summary>
        protected interface IMailChimpColumn : IPayloadColumn, ITabularColumn
        {
            bool ShouldSetForNewItems(object value);

            Task WriteToUpdateDictAsync(Dictionary<string, object> dict, T member, List<Func<IMailChimpManager, T, Task>> postUploadAction, IProgressObserver progress);
        }
    }
}
