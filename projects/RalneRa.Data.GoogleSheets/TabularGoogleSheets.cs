using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RalneRa.Apps.Contract;

namespace RalneRa.Data.GoogleSheets
{
    /// <summary>
    /// A sheet of a Google spreadsheet as a read-only table, read with the Sheets API's values call: the first row names the
    /// columns, a column whose values are all numbers (or all booleans) is typed so, any other is text.
    /// </summary>
    public class TabularGoogleSheets : TabularFromArrayStorage
    {
        private readonly string spreadsheetId;
        private readonly string sheetName;
        private readonly HttpClient client = new HttpClient { BaseAddress = new Uri("https://sheets.googleapis.com/") };
        private readonly string apiKey;
        private JArray values;

        public TabularGoogleSheets(string spreadsheetId, string sheetName, string apiKey)
        {
            this.spreadsheetId = spreadsheetId;
            this.sheetName = sheetName;
            this.apiKey = apiKey;
        }

        public Uri BaseAddress { get => client.BaseAddress; set => client.BaseAddress = value; }

        public override string Name => sheetName;

        public override bool SupportsAddingItems => false;

        public override bool SupportsDeletingItems => false;

        private async Task<JArray> LoadValuesAsync()
        {
            var path = $"v4/spreadsheets/{Uri.EscapeDataString(spreadsheetId)}/values/{Uri.EscapeDataString(sheetName)}" +
                       $"?valueRenderOption=UNFORMATTED_VALUE&key={Uri.EscapeDataString(apiKey)}";
            using var response = await client.GetAsync(path).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"Google Sheets answered {(int)response.StatusCode} {response.StatusCode}: {text}");
            return (JArray)JObject.Parse(text)["values"] ?? new JArray();
        }

        private static Type ColumnType(IEnumerable<JToken> cells)
        {
            var kinds = cells.Where(c => c != null && c.Type != JTokenType.Null && c.ToString() != "").Select(c => c.Type).Distinct().ToList();
            if (kinds.Count > 0 && kinds.All(k => k == JTokenType.Integer || k == JTokenType.Float))
                return typeof(double?);
            return kinds.Count == 1 && kinds[0] == JTokenType.Boolean ? typeof(bool?) : typeof(string);
        }

        private ColumnsCollection<IPayloadColumn> CreateColumns(JArray rows)
        {
            values = rows;
            var header = rows.FirstOrDefault() ?? new JArray();
            return new ColumnsCollection<IPayloadColumn>(header.Select((name, c) =>
                new ArrayStorageColumn(this, (string)name, c, ColumnType(rows.Skip(1).Select(r => r.ElementAtOrDefault(c))))));
        }

        protected override ColumnsCollection<IPayloadColumn> CreateColumns() => CreateColumns(LoadValuesAsync().GetAwaiter().GetResult());

        protected override async Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver) =>
            CreateColumns(await LoadValuesAsync());

        protected override IEnumerable<IArrayRowStorage> GetData()
        {
            var columnCount = Columns.Count;
            var data = new object[Math.Max(values.Count - 1, 0), columnCount];
            for (var r = 1; r < values.Count; r++)
                for (var c = 0; c < columnCount; c++)
                {
                    var cell = values[r].ElementAtOrDefault(c);
                    data[r - 1, c] = cell == null || (string)cell == "" ? null : Columns[c].DataType == BaseDataType.Text ? (string)cell : cell.Type == JTokenType.Integer ? (object)(double)cell : ((JValue)cell).Value;
                }
            return Enumerable.Range(0, data.GetLength(0)).Select(i => new Array2DRowStorage(data, i)).ToArray();
        }

        protected override Task<IEnumerable<IArrayRowStorage>> GetDataAsync(IProgressObserver progressObserver) => Task.FromResult(GetData());

        protected override void DoSaveChanges(ITabularDiff diff) => throw new NotSupportedException("Google Sheets tables are read-only");

        protected override Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress) => throw new NotSupportedException("Google Sheets tables are read-only");
    }
}
