// Stand-in for the AirTable Web API's records calls, which can't be reached here: bases, tables and records kept in
// memory and served on loopback as {base}/{table id or name}[/{record id}]: list (pages of 100, "offset", "fields[]",
// "returnFieldsByFieldId"), create (at most 10 records a request), update (PATCH) and delete. Fields are accepted by id or
// name; computed fields refuse values. Formulas (filterByFormula) are not evaluated: a request with one is refused (422).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace DataWebServices
{
    public sealed class AirtableStandIn : LoopbackService
    {
        private static readonly string[] ComputedTypes =
            { "formula", "autoNumber", "count", "createdTime", "lastModifiedTime", "multipleLookupValues", "rollup" };

        private readonly JObject bases;

        /// <param name="bases">{"appId": [{id, name, primaryFieldId, fields: [{id, name, type, options}], records: [{id, fields: {fieldId: value}}]}]};
        /// the service changes it in place.</param>
        public AirtableStandIn(JObject bases)
        {
            this.bases = bases;
        }

        private class ApiError : Exception
        {
            public ApiError(HttpStatusCode status, string type, string message) : base(message)
            {
                Status = status;
                Type = type;
            }

            public HttpStatusCode Status { get; }
            public string Type { get; }
        }

        protected override (HttpStatusCode status, JToken body) Handle(string method, string path, NameValueCollection query, string body)
        {
            try
            {
                var segments = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                var table = (bases[segments[0]] as JArray)?.Cast<JObject>()
                    .FirstOrDefault(t => (string)t["id"] == segments.ElementAtOrDefault(1) || (string)t["name"] == segments.ElementAtOrDefault(1))
                    ?? throw new ApiError(HttpStatusCode.NotFound, "NOT_FOUND", "Could not find table " + segments.ElementAtOrDefault(1));
                var request = body == "" ? new JObject() : JObject.Parse(body);
                var byId = query["returnFieldsByFieldId"] == "true" || (bool?)request["returnFieldsByFieldId"] == true;
                var records = (JArray)table["records"];
                var record = segments.Length > 2
                    ? records.FirstOrDefault(r => (string)r["id"] == segments[2]) ?? throw new ApiError(HttpStatusCode.NotFound, "NOT_FOUND", "Could not find record " + segments[2])
                    : null;
                switch (method)
                {
                    case "GET":
                        return (HttpStatusCode.OK, List(table, query, byId));
                    case "POST":
                        var created = (JArray)request["records"];
                        if (created.Count > 10)
                            throw new ApiError((HttpStatusCode)422, "INVALID_RECORDS", "You can create at most 10 records at a time");
                        var added = created.Select(r => new JObject
                        {
                            ["id"] = "rec" + Guid.NewGuid().ToString("n").Substring(0, 14),
                            ["createdTime"] = DateTime.UtcNow.ToString("o"),
                            ["fields"] = SetFields(table, new JObject(), (JObject)r["fields"]),
                        }).ToList();
                        added.ForEach(records.Add);
                        return (HttpStatusCode.OK, new JObject { ["records"] = new JArray(added.Select(r => Output(table, r, null, byId))) });
                    case "PATCH" when record != null:
                        SetFields(table, (JObject)record["fields"], (JObject)request["fields"]);
                        return (HttpStatusCode.OK, Output(table, (JObject)record, null, byId));
                    case "DELETE" when record != null:
                        record.Remove();
                        return (HttpStatusCode.OK, new JObject { ["id"] = record["id"], ["deleted"] = true });
                    default:
                        throw new ApiError(HttpStatusCode.NotFound, "NOT_FOUND", $"{method} {path} is not a records call");
                }
            }
            catch (ApiError e)
            {
                return (e.Status, new JObject { ["error"] = new JObject { ["type"] = e.Type, ["message"] = e.Message } });
            }
        }

        private static JObject Field(JObject table, string idOrName) =>
            table["fields"].Cast<JObject>().FirstOrDefault(f => (string)f["id"] == idOrName || (string)f["name"] == idOrName)
            ?? throw new ApiError((HttpStatusCode)422, "UNKNOWN_FIELD_NAME", $"Unknown field name: \"{idOrName}\"");

        private static JObject SetFields(JObject table, JObject stored, JObject values)
        {
            foreach (var value in values.Properties())
            {
                var field = Field(table, value.Name);
                if (ComputedTypes.Contains((string)field["type"]))
                    throw new ApiError((HttpStatusCode)422, "INVALID_VALUE_FOR_COLUMN", $"Field \"{field["name"]}\" cannot accept a value because the field is computed");
                stored[(string)field["id"]] = value.Value;
            }
            return stored;
        }

        private static JObject List(JObject table, NameValueCollection query, bool byId)
        {
            if (!string.IsNullOrEmpty(query["filterByFormula"]))
                throw new ApiError((HttpStatusCode)422, "INVALID_FILTER_BY_FORMULA", "The stand-in evaluates no formulas");
            var pageSize = Math.Min(int.Parse(query["pageSize"] ?? "100"), 100);
            var start = int.Parse(query["offset"] ?? "0");
            var fields = query.GetValues("fields[]")?.Select(f => (string)Field(table, f)["id"]).ToList();
            var records = table["records"].Cast<JObject>().ToList();
            var page = new JObject { ["records"] = new JArray(records.Skip(start).Take(pageSize).Select(r => Output(table, r, fields, byId))) };
            if (start + pageSize < records.Count)
                page["offset"] = (start + pageSize).ToString();
            return page;
        }

        private static JObject Output(JObject table, JObject record, List<string> fields, bool byId) => new JObject
        {
            ["id"] = record["id"],
            ["createdTime"] = record["createdTime"],
            ["fields"] = new JObject(((JObject)record["fields"]).Properties()
                .Where(p => (fields == null || fields.Contains(p.Name)) && p.Value.Type != JTokenType.Null && p.Value.ToString() != "")
                .Select(p => new JProperty(byId ? p.Name : (string)Field(table, p.Name)["name"], p.Value))),
        };
    }
}
