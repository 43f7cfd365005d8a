using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhoneNumbers;
using RalneRa.Apps.Contract;
using RalneRa.Data.Monday.Filter;

namespace RalneRa.Data.Monday;

/// <summary>
/// A monday.com board as a table: the item's id, name and group, then one typed column for each board column of a known type.
/// <see cref="FilterFormula"/> (e.g. <c>Status in ("Done", "Stuck") and [Due date] &lt; "2024-06-01"</c>) is sent as monday rules.
/// Saving creates the new groups, then creates, moves, updates and deletes the items.
/// </summary>
public class TabularMonday : TabularBase<Item>
{
    private readonly MondayService service;
    private readonly BoardFull board;
    private readonly bool qualifyName;
    private readonly IGeoCodingService geoCodingService;
    private readonly MondayLookupData lookupData;

    public TabularMonday(MondayService service, BoardFull board, bool qualifyName, IGeoCodingService geoCodingService)
    {
        this.service = service;
        this.board = board;
        this.qualifyName = qualifyName;
        this.geoCodingService = geoCodingService;
        lookupData = new MondayLookupData(service);
    }

    public override string Name => qualifyName && board.Workspace != null ? $"{board.Workspace.Name}.{board.Name}" : board.Name;

    public string FilterFormula { get; set; }

    class ItemColumn : PayloadColumnBase
    {
        private readonly Func<Item, object> read;
        private readonly Action<Item, object> write;
        private readonly Func<IEnumerable<object>> suggestedValues;

        public ItemColumn(TabularMonday tabular, string name, Type type, Func<Item, object> read, Action<Item, object> write,
            Func<IEnumerable<object>> suggestedValues = null)
            : base(tabular, name, type, false)
        {
            this.read = read;
            this.write = write;
            this.suggestedValues = suggestedValues;
        }

        public override bool IsReadOnly => write == null;

        protected override object ReadPayloadValue(Item payload) => read(payload);

        protected override void WritePayloadValue(Item payload, object value) => write(payload, value);

        public override IEnumerable<object> GetSuggestedValues() => suggestedValues?.Invoke() ?? base.GetSuggestedValues();
    }

    class ValueColumn : PayloadColumnBase
    {
        private readonly Func<JToken, object> read;
        private readonly Func<object, JToken> write;
        private readonly Func<IEnumerable<object>> suggestedValues;
        private readonly bool isReadOnly;

        public ValueColumn(TabularMonday tabular, BoardColumn column, Type type, Func<JToken, object> read, Func<object, JToken> write,
            Func<IEnumerable<object>> suggestedValues = null, bool isReadOnly = false)
            : base(tabular, column.Title, type, false)
        {
            Column = column;
            Nullable = true;
            this.read = read;
            this.write = write;
            this.suggestedValues = suggestedValues;
            this.isReadOnly = isReadOnly;
        }

        public BoardColumn Column { get; }

        public override bool IsReadOnly => isReadOnly;

        public JToken GetMondayValue(Item item) =>
            item.ItemColumnValues?.FirstOrDefault(v => v.Id == Column.Id)?.Value is string json ? JToken.Parse(json) : null;

        protected override object ReadPayloadValue(Item payload)
        {
            var value = GetMondayValue(payload);
            return value == null || value.Type == JTokenType.Null ? null : read(value);
        }

        protected override void WritePayloadValue(Item payload, object value)
        {
            payload.ItemColumnValues.RemoveAll(v => v.Id == Column.Id);
            payload.ItemColumnValues.Add(new ItemColumnValue { Id = Column.Id, Value = value == null ? null : write(value)?.ToString(Formatting.None) });
        }

        public override IEnumerable<object> GetSuggestedValues() => suggestedValues?.Invoke() ?? base.GetSuggestedValues();
    }

    class StatusColumn : ValueColumn, IMondayStatusColumn
    {
        public StatusColumn(TabularMonday tabular, BoardColumn column, ColorsColumnSettings settings)
            : base(tabular, column, typeof(string),
                v => (string)v["label"] ?? (settings.Labels.TryGetValue((int)v["index"], out var label) ? label : null),
                v => new JObject { ["label"] = v.ToString() },
                () => settings.Labels.Values)
        {
            ColorSettings = settings;
        }

        public ColorsColumnSettings ColorSettings { get; }
    }

    private IPayloadColumn CreateColumn(BoardColumn column)
    {
        Func<object, string> text = v => Convert.ToString(v, CultureInfo.InvariantCulture);
        switch (column.Type)
        {
            case MondayColumnTypes.Text:
                return new ValueColumn(this, column, typeof(string), v => (string)v, v => text(v));
            case MondayColumnTypes.Numeric:
                return new ValueColumn(this, column, typeof(double), v => double.Parse((string)v, CultureInfo.InvariantCulture), v => text(v));
            case MondayColumnTypes.LongText:
                return new ValueColumn(this, column, typeof(string), v => (string)v["text"], v => new JObject { ["text"] = text(v) });
            case MondayColumnTypes.Email:
                return new ValueColumn(this, column, typeof(string), v => (string)v["email"], v => new JObject { ["email"] = text(v), ["text"] = text(v) });
            case MondayColumnTypes.Link:
                return new ValueColumn(this, column, typeof(string), v => (string)v["url"], v => new JObject { ["url"] = text(v), ["text"] = text(v) });
            case MondayColumnTypes.Phone:
                return new ValueColumn(this, column, typeof(string), v => (string)v["phone"], v => new JObject
                {
                    ["phone"] = text(v),
                    ["countryShortName"] = PhoneNumberUtil.GetInstance().GetRegionCodeForNumber(PhoneNumberUtil.GetInstance().Parse(text(v), RegionInfo.CurrentRegion.TwoLetterISORegionName))
                });
            case MondayColumnTypes.Rating:
                return new ValueColumn(this, column, typeof(long), v => (long)v["rating"], v => new JObject { ["rating"] = Convert.ToInt64(v) });
            case MondayColumnTypes.Checkbox:
                return new ValueColumn(this, column, typeof(bool), v => (bool)v["checked"], v => (bool)v ? new JObject { ["checked"] = "true" } : null);
            case MondayColumnTypes.Date:
                return new ValueColumn(this, column, typeof(DateTime),
                    v => DateTime.Parse($"{v["date"]} {v["time"]}", CultureInfo.InvariantCulture),
                    v =>
                    {
                        var date = (DateTime)v;
                        var value = new JObject { ["date"] = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
                        if (date.TimeOfDay != TimeSpan.Zero)
                            value["time"] = date.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                        return value;
                    });
            case MondayColumnTypes.Hour:
                return new ValueColumn(this, column, typeof(string), v => $"{(int)v["hour"]:00}:{(int)v["minute"]:00}", v =>
                {
                    var time = TimeSpan.Parse(text(v), CultureInfo.InvariantCulture);
                    return new JObject { ["hour"] = time.Hours, ["minute"] = time.Minutes };
                });
            case MondayColumnTypes.Status:
                return new StatusColumn(this, column, JsonConvert.DeserializeObject<ColorsColumnSettings>(column.Settings));
            case MondayColumnTypes.Dropdown:
                var labels = JObject.Parse(column.Settings)["labels"].ToDictionary(l => (long)l["id"], l => (string)l["name"]);
                return new ValueColumn(this, column, typeof(string),
                    v => string.Join("; ", v["labels"]?.Values<string>() ?? v["ids"].Values<long>().Select(id => labels[id])),
                    v => new JObject { ["labels"] = new JArray(SplitList(text(v))) },
                    () => labels.Values);
            case MondayColumnTypes.People:
                return new ValueColumn(this, column, typeof(string),
                    v => string.Join("; ", v["personsAndTeams"].Select(p => (string)p["kind"] == "team"
                        ? lookupData.ResolveTeamName((string)p["id"])
                        : lookupData.ResolvePersonName((string)p["id"]))),
                    v => new JObject
                    {
                        ["personsAndTeams"] = new JArray(SplitList(text(v)).Select(name => new JObject
                        {
                            ["id"] = long.Parse(lookupData.FindPersonOrTeamId(name)),
                            ["kind"] = name.StartsWith("[") ? "team" : "person"
                        }))
                    },
                    () => lookupData.GetPersonAndTeamNames());
            case MondayColumnTypes.Location:
                return new ValueColumn(this, column, typeof(string), v => (string)v["address"], v =>
                {
                    var coordinates = geoCodingService.Geocode(text(v));
                    return new JObject { ["lat"] = coordinates.Lat, ["lng"] = coordinates.Lon, ["address"] = text(v) };
                }, isReadOnly: geoCodingService == null);
            default:
                return null;
        }
    }

    private static IEnumerable<string> SplitList(string value) =>
        value.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim());

    private string GroupTitle(Item item) =>
        item.Group == null ? null : board.Groups.FirstOrDefault(g => g.Id == item.Group.Id)?.Title ?? item.Group.Title;

    private ItemGroup FindOrAddGroup(string title)
    {
        var group = board.Groups.FirstOrDefault(g => g.Title == title);
        if (group == null && title != null)
        {
            group = new ItemGroup { Title = title };
            board.Groups.Add(group);
        }
        return group;
    }

    protected override ColumnsCollection<IPayloadColumn> CreateColumns()
    {
        var columns = new List<IPayloadColumn>
        {
            new ItemColumn(this, ReservedMondayColumnNames.IdColName, typeof(long), i => i.Id, null),
            new ItemColumn(this, ReservedMondayColumnNames.NameColName, typeof(string), i => i.Name, (i, v) => i.Name = (string)v),
            new ItemColumn(this, ReservedMondayColumnNames.GroupColName, typeof(string), GroupTitle, (i, v) => i.Group = FindOrAddGroup((string)v),
                () => board.Groups.Select(g => g.Title)),
        };
        columns.AddRange(board.Columns.Select(CreateColumn).Where(c => c != null));
        return new ColumnsCollection<IPayloadColumn>(columns);
    }

    protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver) =>
        Task.FromResult(CreateColumns());

    protected override Item CreateNewItem(int index) => new Item { ItemColumnValues = new List<ItemColumnValue>() };

    private bool HasPeopleColumns => board.Columns.Any(c => c.Type == MondayColumnTypes.People);

    private string GetFilterRules()
    {
        if (string.IsNullOrWhiteSpace(FilterFormula))
            return null;

        var columnIds = board.Columns
            .SelectMany(c => new[] { c.Title, $"[{c.Title}]" }, (c, title) => new { title, c.Id })
            .GroupBy(c => c.title)
            .ToDictionary(g => g.Key, g => g.First().Id);
        columnIds[ReservedMondayColumnNames.NameColName] = "name";
        return FilterFormulaHelper.ToFilterString(FilterFormulaHelper.RemapColumnNames(FilterFormula, columnIds));
    }

    protected override IEnumerable<Item> GetData()
    {
        var rules = GetFilterRules();
        if (HasPeopleColumns)
            lookupData.LoadLookupData();
        return service.GetBoard(board.Id, rules).Items;
    }

    protected override async Task<IEnumerable<Item>> GetDataAsync(IProgressObserver progressObserver)
    {
        var rules = GetFilterRules();
        progressObserver.CurrentOperation = "Loading items...";
        if (HasPeopleColumns)
            await lookupData.LoadLookupDataAsync(progressObserver.CancellationToken);
        return (await service.GetBoardAsync(board.Id, rules, progressObserver.CancellationToken)).Items;
    }

    private IEnumerable<IMutationRequest> CreateGroupMutations() =>
        board.Groups.Where(g => g.Id == null).Select(g => new CreateGroupMutation(board.Id, g.Title, id => g.Id = id)).ToList();

    private IEnumerable<IMutationRequest> CreateItemMutations(ITabularDiff diff)
    {
        foreach (PayloadRow row in diff.InsertedRows)
        {
            var item = row.Payload;
            var values = Columns.OfType<ValueColumn>().Select(c => new { c.Column.Id, Value = c.GetMondayValue(item) })
                .Where(v => v.Value != null).ToDictionary(v => v.Id, v => (object)v.Value);
            yield return new CreateItemMutation(board.Id, item.Group?.Id, item.Name, values, id => item.Id = long.Parse(id));
        }

        foreach (var update in diff.UpdatedRows)
        {
            var row = (PayloadRow)update.Row;
            var item = row.Payload;
            var changed = update.Changes.Select(c => c.ColumnName).ToList();
            if (changed.Contains(ReservedMondayColumnNames.GroupColName))
                yield return new ItemGroupChangeRequest(item.Id, item.Group.Id);

            var values = Columns.OfType<ValueColumn>().Where(c => changed.Contains(c.Name))
                .ToDictionary(c => c.Column.Id, c => (object)c.GetMondayValue(item));
            if (changed.Contains(ReservedMondayColumnNames.NameColName))
                values["name"] = item.Name;
            if (values.Count > 0)
                yield return new ItemUpdateMutations(board.Id, item.Id, values, updated => row.Payload = updated);
        }

        foreach (PayloadRow row in diff.DeletedRows)
            yield return new DeleteItemMutation(row.Payload.Id);
    }

    protected override void DoSaveChanges(ITabularDiff diff)
    {
        service.ExecuteMutations(CreateGroupMutations());
        service.ExecuteMutations(CreateItemMutations(diff));
    }

    protected override async Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress)
    {
        progress.CurrentOperation = "Saving changes to monday.com...";
        await service.ExecuteMutationsAsync(CreateGroupMutations(), progress.CancellationToken);
        await service.ExecuteMutationsAsync(CreateItemMutations(tabularDiff), progress.CancellationToken);
    }
}
