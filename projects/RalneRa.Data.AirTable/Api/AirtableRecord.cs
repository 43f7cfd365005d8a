using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace RalneRa.Data.AirTable.Api
{
    public class AirtableRecord
    {
        public string Id { get; set; }
        public Dictionary<string, object> Fields { get; set; }

        public T GetField<T>(string fieldId)
        {
            if (Fields == null || !Fields.TryGetValue(fieldId, out var value) || value == null)
                return default;
            return value is T typed ? typed : JToken.FromObject(value).ToObject<T>();
        }
    }

    /// <summary>The changed fields of a record, by field id.</summary>
    public class Fields
    {
        public Dictionary<string, object> FieldsCollection { get; } = new Dictionary<string, object>();

        public void AddField(string fieldId, object value) => FieldsCollection[fieldId] = value;
    }

    /// <summary>A page of records; <see cref="Offset"/> asks for the next page, null on the last.</summary>
    public class RecordList
    {
        public AirtableRecord[] Records { get; set; }
        public string Offset { get; set; }
    }
}
