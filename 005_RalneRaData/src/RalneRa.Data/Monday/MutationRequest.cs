using System.Dynamic;
using Newtonsoft.Json.Linq;

namespace RalneRa.Data.Monday;

/// <summary>
/// Common interface shared by all updates that are made to Monday.com entities (Items, Subscribers, ...).
/// Provides the mutation string to send to the API and parses the response.
/// </summary>
public interface IMutationRequest
{
    string GetMutationString();
    void ParseResponse(JObject response);
}
