/*
 * Wraps an API key as connection credentials; the key is fixed at construction and read-only
 * afterward.
 */
namespace RalneRa.Connectors.UI.VM
{
    public class ApiKeyCredentials : IConnectionCredentials
    {
        public ApiKeyCredentials(string apiKey)
        {
            ApiKey = apiKey;
        }

        public string ApiKey { get; }
    }
}
