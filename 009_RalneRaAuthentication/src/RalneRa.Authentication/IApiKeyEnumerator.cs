/*
 * Yields candidate API keys one at a time; false means no candidates remain.
 */
namespace RalneRa.Authentication
{
    interface IApiKeyEnumerator
    {
        bool Next(out string key);
    }
}
