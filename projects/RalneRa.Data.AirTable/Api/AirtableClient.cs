using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RalneRa.Data.AirTable.Api
{
    /// <summary>
    /// The AirTable Web API's records calls (list with paging, create in batches of at most 10, update, delete).
    /// Records carry their fields by field id.
    /// </summary>
    public class AirtableClient
    {
        private readonly HttpClient client;

        public AirtableClient(string apiKey, HttpMessageHandler handler = null)
        {
            client = new HttpClient(handler ?? new HttpClientHandler()) { BaseAddress = new Uri("https://api.airtable.com/v0/") };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
        }

        public Uri BaseAddress { get => client.BaseAddress; set => client.BaseAddress = value; }

        public Task<RecordList> ListRecords(string baseId, string tableId, CancellationToken cancellationToken = default, string offset = null,
            IEnumerable<string> fields = null, string filterByFormula = null, bool returnFieldsByFieldId = false)
        {
            var query = (fields ?? Enumerable.Empty<string>()).Select(f => "fields[]=" + Uri.EscapeDataString(f))
                .Concat(new[] { ("offset", offset), ("filterByFormula", filterByFormula) }.Where(p => !string.IsNullOrEmpty(p.Item2))
                    .Select(p => p.Item1 + "=" + Uri.EscapeDataString(p.Item2)))
                .Concat(returnFieldsByFieldId ? new[] { "returnFieldsByFieldId=true" } : Array.Empty<string>());
            return SendAsync<RecordList>(HttpMethod.Get, $"{TablePath(baseId, tableId)}?{string.Join("&", query)}", null, cancellationToken);
        }

        public Task<RecordList> CreateMultipleRecords(string baseId, string tableId, AirtableRecord[] records, CancellationToken cancellationToken = default) =>
            SendAsync<RecordList>(HttpMethod.Post, TablePath(baseId, tableId),
                new { records = records.Select(r => new { fields = r.Fields }), returnFieldsByFieldId = true }, cancellationToken);

        public Task<AirtableRecord> UpdateRecord(string baseId, string tableId, Fields fields, string recordId, CancellationToken cancellationToken = default) =>
            SendAsync<AirtableRecord>(new HttpMethod("PATCH"), $"{TablePath(baseId, tableId)}/{recordId}",
                new { fields = fields.FieldsCollection, returnFieldsByFieldId = true }, cancellationToken);

        public Task DeleteRecord(string baseId, string tableIdOrName, string recordId, CancellationToken cancellationToken = default) =>
            SendAsync<object>(HttpMethod.Delete, $"{TablePath(baseId, tableIdOrName)}/{recordId}", null, cancellationToken);

        private static string TablePath(string baseId, string tableIdOrName) => $"{baseId}/{Uri.EscapeDataString(tableIdOrName)}";

        private async Task<T> SendAsync<T>(HttpMethod method, string path, object body, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(method, path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"AirTable answered {(int)response.StatusCode} {response.StatusCode}: {text}");
            return JsonConvert.DeserializeObject<T>(text);
        }
    }
}
