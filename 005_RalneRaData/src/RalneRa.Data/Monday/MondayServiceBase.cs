/*
 * Declares a hook that adds authentication data to an outgoing HTTP request.
 */
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace RalneRa.Data.Monday;

public interface IMondayHttpAuthenticator
{
    void AddAuthInfo(HttpRequestMessage request);
}
