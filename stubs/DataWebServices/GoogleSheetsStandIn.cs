// Stand-in for the Google Sheets API v4 values call, which can't be reached here: spreadsheets kept in memory as rows of
// cell values, served on loopback as GET v4/spreadsheets/{id}/values/{sheet name} like the API's unformatted values (trailing
// empty cells and rows left out). Ranges are whole sheets; an A1 range is refused like an unknown sheet.
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace DataWebServices
{
    public sealed class GoogleSheetsStandIn : LoopbackService
    {
        private readonly JObject spreadsheets;

        /// <param name="spreadsheets">{"spreadsheetId": {"Sheet name": [[cell, ...], ...]}}.</param>
        public GoogleSheetsStandIn(JObject spreadsheets)
        {
            this.spreadsheets = spreadsheets;
        }

        private static JObject Error(int code, string message, string status) =>
            new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message, ["status"] = status } };

        protected override (HttpStatusCode status, JToken body) Handle(string method, string path, NameValueCollection query, string body)
        {
            var segments = path.Trim('/').Split('/').Select(System.Uri.UnescapeDataString).ToArray();
            if (method != "GET" || segments.Length != 5 || segments[0] != "v4" || segments[1] != "spreadsheets" || segments[3] != "values")
                return (HttpStatusCode.NotFound, Error(404, $"{method} {path} is not a values call", "NOT_FOUND"));
            if (!(spreadsheets[segments[2]] is JObject spreadsheet))
                return (HttpStatusCode.NotFound, Error(404, "Requested entity was not found.", "NOT_FOUND"));
            if (!(spreadsheet[segments[4]] is JArray sheet))
                return (HttpStatusCode.BadRequest, Error(400, "Unable to parse range: " + segments[4], "INVALID_ARGUMENT"));

            bool Empty(JToken cell) => cell.Type == JTokenType.Null || (string)cell == "";
            var rows = sheet.Select(row => new JArray(row.Reverse().SkipWhile(Empty).Reverse())).Reverse().SkipWhile(r => r.Count == 0).Reverse().ToList();
            var answer = new JObject { ["range"] = segments[4], ["majorDimension"] = "ROWS" };
            if (rows.Count > 0)
                answer["values"] = new JArray(rows);
            return (HttpStatusCode.OK, answer);
        }
    }
}
