using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalneRa.Data.Monday;

/// <summary>
/// The monday.com calls that the tables make: boards with their items, users and teams, and batches of mutations.
/// Requests are JSON bodies holding a GraphQL document; mutation strings come escaped for that body already.
/// </summary>
public class MondayService
{
    private const int PageSize = 500;
    private const string ItemFields = "id name group { id title } column_values { id value }";
    private const string BoardFields = "id name columns { id title type settings_str } groups { id title color position } workspace { id name kind description }";

    private readonly IMondayClient client;

    public MondayService(string apiKey) : this(new MondayClient(apiKey))
    {
    }

    public MondayService(IMondayClient client)
    {
        this.client = client;
    }

    public static string ToJson(object value) => Escape(JsonConvert.SerializeObject(value));

    public static string ToJson2(Dictionary<string, object> values) => Escape(Escape(JsonConvert.SerializeObject(values)));

    private static string Escape(string text)
    {
        var quoted = JsonConvert.SerializeObject(text);
        return quoted.Substring(1, quoted.Length - 2);
    }

    private static string Body(string graphQl) => JsonConvert.SerializeObject(new { query = graphQl });

    private static string BoardQuery(long boardId, string filterRules) =>
        Body($"query {{ boards (ids: [{boardId}]) {{ {BoardFields} items_page (limit: {PageSize}" +
             (filterRules == null ? "" : $", query_params: {filterRules}") + $") {{ cursor items {{ {ItemFields} }} }} }} }}");

    private static string NextPageQuery(string cursor) =>
        Body($"query {{ next_items_page (limit: {PageSize}, cursor: {JsonConvert.SerializeObject(cursor)}) {{ cursor items {{ {ItemFields} }} }} }}");

    private static string MutationBody(IReadOnlyList<IMutationRequest> mutations) =>
        "{\"query\":\"mutation { " + string.Join(" ", mutations.Select((m, i) => $"m{i}: {m.GetMutationString()}")) + " }\"}";

    public IEnumerable<PersonOrTeamInfo> GetUsers() => client.Query<List<PersonOrTeamInfo>>(Body("query { users { id name } }"), "users");

    public IEnumerable<PersonOrTeamInfo> GetInactiveUsers() =>
        client.Query<List<PersonOrTeamInfo>>(Body("query { users (non_active: true) { id name } }"), "users");

    public IEnumerable<PersonOrTeamInfo> GetTeams() => client.Query<List<PersonOrTeamInfo>>(Body("query { teams { id name } }"), "teams");

    public async Task<IEnumerable<PersonOrTeamInfo>> GetUsersAsync(CancellationToken cancellationToken) =>
        await client.QueryAsync<List<PersonOrTeamInfo>>(Body("query { users { id name } }"), "users", cancellationToken);

    public async Task<IEnumerable<PersonOrTeamInfo>> GetInactiveUsersAsync(CancellationToken cancellationToken) =>
        await client.QueryAsync<List<PersonOrTeamInfo>>(Body("query { users (non_active: true) { id name } }"), "users", cancellationToken);

    public async Task<IEnumerable<PersonOrTeamInfo>> GetTeamsAsync(CancellationToken cancellationToken) =>
        await client.QueryAsync<List<PersonOrTeamInfo>>(Body("query { teams { id name } }"), "teams", cancellationToken);

    /// <summary>
    /// Loads a board with its columns, groups and all its items (page by page), keeping the items that match
    /// <paramref name="filterRules"/> (monday query_params, see FilterFormulaHelper.ToFilterString) when given.
    /// </summary>
    public BoardFull GetBoard(long boardId, string filterRules = null) =>
        LoadBoardAsync(boardId, filterRules, (query, key) => Task.FromResult(client.Query<JObject>(query, key))).GetAwaiter().GetResult();

    public Task<BoardFull> GetBoardAsync(long boardId, string filterRules, CancellationToken cancellationToken) =>
        LoadBoardAsync(boardId, filterRules, (query, key) => client.QueryAsync<JObject>(query, key, cancellationToken));

    private static async Task<BoardFull> LoadBoardAsync(long boardId, string filterRules, Func<string, string, Task<JObject>> query)
    {
        var page = await query(BoardQuery(boardId, filterRules), "boards[0]");
        var board = page.ToObject<BoardFull>();
        board.Items = page["items_page"]["items"].ToObject<List<Item>>();
        for (var cursor = page["items_page"].Value<string>("cursor"); cursor != null; cursor = page.Value<string>("cursor"))
        {
            page = await query(NextPageQuery(cursor), "next_items_page");
            page["items"].ToObject<List<Item>>().ForEach(board.Items.Add);
        }
        return board;
    }

    /// <summary>Sends the mutations in one request, in their order, and hands each its part of the answer.</summary>
    public void ExecuteMutations(IEnumerable<IMutationRequest> mutations)
    {
        var list = mutations.ToList();
        if (list.Count > 0)
            ParseResponses(list, client.Query<JObject>(MutationBody(list), ""));
    }

    public async Task ExecuteMutationsAsync(IEnumerable<IMutationRequest> mutations, CancellationToken cancellationToken)
    {
        var list = mutations.ToList();
        if (list.Count > 0)
            ParseResponses(list, await client.QueryAsync<JObject>(MutationBody(list), "", cancellationToken));
    }

    private static void ParseResponses(IReadOnlyList<IMutationRequest> mutations, JObject data)
    {
        for (var i = 0; i < mutations.Count; i++)
            mutations[i].ParseResponse((JObject)data["m" + i]);
    }
}
