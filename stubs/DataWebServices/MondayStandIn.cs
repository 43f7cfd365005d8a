// Stand-in for the monday.com GraphQL API (v2), which can't be reached here: POST bodies {"query": "..."} on loopback,
// answered from boards, users and teams kept in memory. It reads the GraphQL the connector sends (aliases, arguments,
// selections) and serves boards with items_page / next_items_page and their query_params rules, users, teams, and the
// item and group mutations (create_item, change_multiple_column_values, move_item_to_group, delete_item, create_group,
// delete_group). Column values are kept in monday's stored form ({"index": n} for a status, ...). Errors come back as
// {"errors": [...]} like monday's.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataWebServices
{
    public sealed class MondayStandIn : LoopbackService
    {
        private readonly JObject state;
        private readonly Dictionary<string, List<JObject>> cursors = new Dictionary<string, List<JObject>>();

        /// <param name="state">{"boards": [{id, name, workspace, columns, groups, items: [{id, name, group: {id}, column_values: [{id, value}]}]}],
        /// "users": [{id, name, enabled}], "teams": [{id, name}]}; the service changes it in place.</param>
        public MondayStandIn(JObject state)
        {
            this.state = state;
        }

        private class Field
        {
            public string Alias, Name;
            public JObject Args = new JObject();
            public List<Field> Selection;
        }

        private class GraphQlError : Exception
        {
            public GraphQlError(string message) : base(message) { }
        }

        protected override (HttpStatusCode status, JToken body) Handle(string method, string path, NameValueCollection query, string body)
        {
            try
            {
                var tokens = new Queue<string>(Regex.Matches(JObject.Parse(body).Value<string>("query"),
                        @"""(?:\\.|[^""\\])*""|-?\d+(?:\.\d+)?|[_A-Za-z][_0-9A-Za-z]*|[{}()\[\]:]|[^\s,]")
                    .Cast<Match>().Select(m => m.Value));
                var isMutation = tokens.Count > 0 && tokens.Peek() == "mutation";
                if (tokens.Count > 0 && (tokens.Peek() == "query" || isMutation))
                    tokens.Dequeue();
                var data = new JObject();
                foreach (var field in ParseSelection(tokens))
                    data[field.Alias ?? field.Name] = Select(isMutation ? Mutate(field) : QueryRoot(field), field.Selection);
                return (HttpStatusCode.OK, new JObject { ["data"] = data });
            }
            catch (GraphQlError e)
            {
                return (HttpStatusCode.OK, new JObject { ["errors"] = new JArray(new JObject { ["message"] = e.Message }) });
            }
        }

        private static string Next(Queue<string> tokens) =>
            tokens.Count > 0 ? tokens.Dequeue() : throw new GraphQlError("Parse error on end of document");

        private static void Expect(Queue<string> tokens, string token)
        {
            var next = Next(tokens);
            if (next != token)
                throw new GraphQlError($"Parse error on \"{next}\": expected \"{token}\"");
        }

        private static List<Field> ParseSelection(Queue<string> tokens)
        {
            Expect(tokens, "{");
            var fields = new List<Field>();
            while (tokens.Count > 0 && tokens.Peek() != "}")
            {
                var field = new Field { Name = Next(tokens) };
                if (tokens.Count > 0 && tokens.Peek() == ":")
                {
                    tokens.Dequeue();
                    field.Alias = field.Name;
                    field.Name = Next(tokens);
                }
                if (tokens.Count > 0 && tokens.Peek() == "(")
                {
                    tokens.Dequeue();
                    while (tokens.Peek() != ")")
                    {
                        var name = Next(tokens);
                        Expect(tokens, ":");
                        field.Args[name] = ParseValue(tokens);
                    }
                    tokens.Dequeue();
                }
                if (tokens.Count > 0 && tokens.Peek() == "{")
                    field.Selection = ParseSelection(tokens);
                fields.Add(field);
            }
            Expect(tokens, "}");
            return fields;
        }

        private static JToken ParseValue(Queue<string> tokens)
        {
            var token = Next(tokens);
            switch (token)
            {
                case "[":
                    var array = new JArray();
                    while (tokens.Peek() != "]")
                        array.Add(ParseValue(tokens));
                    tokens.Dequeue();
                    return array;
                case "{":
                    var obj = new JObject();
                    while (tokens.Peek() != "}")
                    {
                        var name = Next(tokens);
                        Expect(tokens, ":");
                        obj[name] = ParseValue(tokens);
                    }
                    tokens.Dequeue();
                    return obj;
                case "true":
                case "false":
                case "null":
                    return JToken.Parse(token);
            }
            if (token[0] == '"' || char.IsDigit(token[0]) || token[0] == '-')
                return JToken.Parse(token);
            if (char.IsLetter(token[0]) || token[0] == '_')
                return token;
            throw new GraphQlError($"Parse error on \"{token}\"");
        }

        private JToken Select(JToken value, List<Field> selection)
        {
            switch (value)
            {
                case JArray array when selection != null:
                    return new JArray(array.Select(v => Select(v, selection)));
                case JObject obj when selection != null:
                    return new JObject(selection.Select(f => new JProperty(f.Alias ?? f.Name, Select(Resolve(obj, f), f.Selection))));
                default:
                    return value?.DeepClone() ?? JValue.CreateNull();
            }
        }

        private JToken Resolve(JObject obj, Field field)
        {
            if (field.Name == "items_page" && obj["columns"] != null)
            {
                var items = obj["items"].Cast<JObject>().Where(i => Matches(obj, i, field.Args["query_params"] as JObject));
                return Page(items.Select(i => ItemView(obj, i)).ToList(), field.Args);
            }
            return obj[field.Name];
        }

        private JToken QueryRoot(Field field)
        {
            switch (field.Name)
            {
                case "boards":
                    var ids = field.Args["ids"]?.Values<long>().ToList();
                    return new JArray(state["boards"].Where(b => ids == null || ids.Contains((long)b["id"])));
                case "next_items_page":
                    if (!cursors.TryGetValue((string)field.Args["cursor"] ?? "", out var rest))
                        throw new GraphQlError("CursorException: cursor has expired or is invalid");
                    cursors.Remove((string)field.Args["cursor"]);
                    return Page(rest, field.Args);
                case "users":
                    var inactive = (bool?)field.Args["non_active"] == true;
                    return new JArray(state["users"].Where(u => ((bool?)u["enabled"] ?? true) != inactive));
                case "teams":
                    return state["teams"];
                default:
                    throw new GraphQlError($"Field '{field.Name}' doesn't exist on type 'Query'");
            }
        }

        private JObject Page(List<JObject> items, JObject args)
        {
            var limit = (int?)args["limit"] ?? 25;
            string cursor = null;
            if (items.Count > limit)
            {
                cursor = Guid.NewGuid().ToString("n");
                cursors[cursor] = items.Skip(limit).ToList();
            }
            return new JObject { ["cursor"] = cursor, ["items"] = new JArray(items.Take(limit)) };
        }

        private JToken Mutate(Field field)
        {
            var args = field.Args;
            switch (field.Name)
            {
                case "create_item":
                {
                    var board = Board((long)args["board_id"]);
                    var item = new JObject
                    {
                        ["id"] = state["boards"].SelectMany(b => b["items"]).Select(i => (long)i["id"]).DefaultIfEmpty(0).Max() + 1,
                        ["name"] = (string)args["item_name"] ?? throw new GraphQlError("Field 'item_name' of type 'String!' is required"),
                        ["group"] = new JObject { ["id"] = Group(board, (string)args["group_id"] ?? (string)board["groups"][0]["id"])["id"] },
                        ["column_values"] = new JArray(board["columns"].Select(c => new JObject { ["id"] = c["id"], ["value"] = null })),
                    };
                    SetValues(board, item, (string)args["column_values"], (bool?)args["create_labels_if_missing"] == true);
                    ((JArray)board["items"]).Add(item);
                    return ItemView(board, item);
                }
                case "change_multiple_column_values":
                {
                    var board = Board((long)args["board_id"]);
                    var item = Item(board, (long)args["item_id"]);
                    SetValues(board, item, (string)args["column_values"], (bool?)args["create_labels_if_missing"] == true);
                    return ItemView(board, item);
                }
                case "move_item_to_group":
                {
                    var board = BoardOfItem((long)args["item_id"]);
                    var item = Item(board, (long)args["item_id"]);
                    item["group"] = new JObject { ["id"] = Group(board, (string)args["group_id"])["id"] };
                    return ItemView(board, item);
                }
                case "delete_item":
                {
                    var board = BoardOfItem((long)args["item_id"]);
                    var item = Item(board, (long)args["item_id"]);
                    item.Remove();
                    return ItemView(board, item);
                }
                case "create_group":
                {
                    var groups = (JArray)Board((long)args["board_id"])["groups"];
                    var group = new JObject { ["id"] = "group_" + Guid.NewGuid().ToString("n").Substring(0, 8), ["title"] = args["group_name"], ["color"] = "#579bfc", ["position"] = groups.Count };
                    groups.Add(group);
                    return group;
                }
                case "delete_group":
                {
                    var board = Board((long)args["board_id"]);
                    var group = Group(board, (string)args["group_id"]);
                    board["items"].Where(i => (string)i["group"]["id"] == (string)group["id"]).ToList().ForEach(i => i.Remove());
                    group.Remove();
                    return group;
                }
                default:
                    throw new GraphQlError($"Field '{field.Name}' doesn't exist on type 'Mutation'");
            }
        }

        private JObject Board(long id) =>
            (JObject)state["boards"].FirstOrDefault(b => (long)b["id"] == id) ?? throw new GraphQlError($"Board {id} not found");

        private JObject BoardOfItem(long itemId) =>
            (JObject)state["boards"].FirstOrDefault(b => b["items"].Any(i => (long)i["id"] == itemId)) ?? throw new GraphQlError($"Item {itemId} not found");

        private static JObject Item(JObject board, long id) =>
            (JObject)board["items"].FirstOrDefault(i => (long)i["id"] == id) ?? throw new GraphQlError($"Item {id} not found");

        private static JObject Group(JObject board, string id) =>
            (JObject)board["groups"].FirstOrDefault(g => (string)g["id"] == id) ?? throw new GraphQlError($"Group {id} not found");

        private static JObject Column(JObject board, string id) =>
            (JObject)board["columns"].FirstOrDefault(c => (string)c["id"] == id)
            ?? throw new GraphQlError($"This column ID doesn't exist for the board: {id}");

        private static JObject ItemView(JObject board, JObject item)
        {
            var view = (JObject)item.DeepClone();
            view["group"] = board["groups"].FirstOrDefault(g => (string)g["id"] == (string)item["group"]["id"])?.DeepClone();
            return view;
        }

        private static void SetValues(JObject board, JObject item, string columnValues, bool createLabels)
        {
            if (columnValues == null)
                return;
            foreach (var property in JObject.Parse(columnValues).Properties())
            {
                if (property.Name == "name")
                {
                    item["name"] = property.Value;
                    continue;
                }
                var stored = ToStoredValue(Column(board, property.Name), property.Value, createLabels);
                item["column_values"].First(v => (string)v["id"] == property.Name)["value"] = stored?.ToString(Formatting.None);
            }
        }

        private static JToken ToStoredValue(JObject column, JToken value, bool createLabels)
        {
            if (value.Type == JTokenType.Null || value.ToString() == "")
                return null;
            switch ((string)column["type"])
            {
                case "text":
                    return (string)value;
                case "numbers":
                    if (!double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                        throw new GraphQlError($"invalid value for column {column["id"]}: {value}");
                    return (string)value;
                case "status":
                    var settings = JObject.Parse((string)column["settings_str"]);
                    var labels = (JObject)settings["labels"];
                    var label = value is JValue ? (string)value : (string)value["label"];
                    var index = label == null ? (string)value["index"] : labels.Properties().FirstOrDefault(p => (string)p.Value == label)?.Name;
                    if (index == null && createLabels)
                    {
                        index = (labels.Properties().Select(p => int.Parse(p.Name)).DefaultIfEmpty(-1).Max() + 1).ToString();
                        labels[index] = label;
                        column["settings_str"] = settings.ToString(Formatting.None);
                    }
                    if (index == null || labels[index] == null)
                        throw new GraphQlError($"This status label doesn't exist, possible statuses are: {string.Join(", ", labels.Values())}");
                    return new JObject { ["index"] = int.Parse(index) };
                case "checkbox":
                    return (string)value["checked"] == "true" ? new JObject { ["checked"] = "true" } : null;
                default:
                    return value;
            }
        }

        private static string ColumnText(JObject board, JObject item, string columnId)
        {
            if (columnId == "name")
                return (string)item["name"];
            var column = Column(board, columnId);
            var raw = (string)item["column_values"].First(v => (string)v["id"] == columnId)["value"];
            if (raw == null)
                return "";
            var value = JToken.Parse(raw);
            switch ((string)column["type"])
            {
                case "status":
                    return (string)JObject.Parse((string)column["settings_str"])["labels"][(string)value["index"]];
                case "date":
                    return $"{value["date"]} {value["time"]}".Trim();
                default:
                    return value is JValue ? (string)value
                        : new[] { "text", "email", "url", "phone", "address", "checked", "rating" }.Select(k => (string)value[k]).FirstOrDefault(t => t != null) ?? raw;
            }
        }

        private static bool Matches(JObject board, JObject item, JObject queryParams)
        {
            if (queryParams == null)
                return true;
            var results = queryParams["rules"].Select(rule =>
            {
                var text = ColumnText(board, item, (string)rule["column_id"]);
                var values = (rule["compare_value"] ?? new JArray()).Select(v => (string)v).ToList();
                var compared = values.Select(v => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var a)
                                                  && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var b)
                    ? a.CompareTo(b) : string.CompareOrdinal(text, v)).FirstOrDefault();
                switch ((string)rule["operator"] ?? "any_of")
                {
                    case "any_of": return values.Contains(text);
                    case "not_any_of": return !values.Contains(text);
                    case "is_empty": return text == "";
                    case "is_not_empty": return text != "";
                    case "greater_than": return text != "" && compared > 0;
                    case "greater_than_or_equals": return text != "" && compared >= 0;
                    case "lower_than": return text != "" && compared < 0;
                    case "lower_than_or_equal": return text != "" && compared <= 0;
                    case "contains_text": return values.Any(v => text.IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0);
                    case "not_contains_text": return !values.Any(v => text.IndexOf(v, StringComparison.OrdinalIgnoreCase) >= 0);
                    default: throw new GraphQlError($"Unknown rule operator {rule["operator"]}");
                }
            }).ToList();
            return (string)queryParams["operator"] == "or" ? results.Any(r => r) : results.All(r => r);
        }
    }
}
