/*
 * Sends JSON query requests to the Monday API and turns the JSON replies into typed objects.
 * MondayClient is a thin layer over an IMondayClientChannel: its string-returning calls pass
 * straight through, and its generic calls parse the reply, reject one that has an errors member or
 * no data, then map data, or a path under it, onto T. MondayHttpChannel is the default channel; it
 * keeps one HttpClient with fixed default headers and has its IMondayHttpAuthenticator add
 * credentials to each request just before it is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalneRa.Data.Monday
{
    /// <summary>
    /// Puts the raw key into the Authorization header of each request it is given; a null, empty or
    /// whitespace key leaves the request without that header.
    /// </summary>
    internal class ApiKeyHttpAuthenticator : IMondayHttpAuthenticator
    {
        private readonly string apiKey;

        public ApiKeyHttpAuthenticator(string apiKey)
        {
            this.apiKey = apiKey;
        }
        public void AddAuthInfo(HttpRequestMessage request)
        {
            if (!string.IsNullOrWhiteSpace(apiKey))
            {
                // Parse reads the whole key as the header value: a key with no space becomes the
                // scheme alone, while "Bearer abc" splits into scheme Bearer and parameter abc. A
                // key that is not a valid header value makes Parse throw before anything is sent.
                request.Headers.Authorization = AuthenticationHeaderValue.Parse(apiKey);
            }

        }
    }

    public class MondayHttpChannel : IMondayClientChannel
    {
        private readonly IMondayHttpAuthenticator authenticator;
        /// <summary>
        /// Created once per channel and reused for every request, so the default headers set in the
        /// constructor go with every call.
        /// </summary>
        private HttpClient client;

        public MondayHttpChannel(string apiKey, HttpMessageHandler handler = null) : this(new ApiKeyHttpAuthenticator(apiKey), handler)
        {
        }

        public MondayHttpChannel(IMondayHttpAuthenticator authenticator, HttpMessageHandler handler = null)
        {
            // With no handler a new HttpClientHandler is used; a supplied handler receives every
            // request instead.
            client = new HttpClient(handler ?? new HttpClientHandler())
            {
                BaseAddress = new Uri("https://api.monday.com/v2/")
            };

            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // These defaults are fixed for the channel's lifetime; credentials are not added here
            // but to each message in Query and QueryAsync.
            client.DefaultRequestHeaders.Add("API-Version", "2023-10");

            this.authenticator = authenticator;

        }

        /// <summary>
        /// Changing this redirects the empty-path POSTs below, but HttpClient refuses the change
        /// once it has started sending requests.
        /// </summary>
        public Uri BaseAddress { get => client.BaseAddress; set => client.BaseAddress = value; }

        [Obsolete("todo: remove all sync methods, this is inherently async, just like HttpClient")]
        public string Query(string query)
        {
            // The query string is sent verbatim as the JSON body, so the caller must pass an
            // already serialized request object, not bare query text.
            var content = new StringContent(query, Encoding.UTF8, "application/json");
            // An empty relative URI resolves to BaseAddress itself.
            var message = new HttpRequestMessage(HttpMethod.Post, "")
            {
                Content = content
            };

            authenticator.AddAuthInfo(message);
            
            // Blocking on Result wraps a transport failure or timeout in an AggregateException
            // instead of throwing it directly.
            using var response = client.SendAsync(message).Result;
            // Only the HTTP status is checked; a failed response's body is not read, and errors
            // reported inside a 2xx body reach the caller as plain text.
            if (!response.IsSuccessStatusCode)
            {
                throw new JsonException(
                    $"The response from {client.BaseAddress} was {response.StatusCode}");
            }

            return response.Content.ReadAsStringAsync().Result;
        }


        public async Task<string> QueryAsync(string query, CancellationToken cancellationToken)
        {
            var content = new StringContent(query, Encoding.UTF8, "application/json");
            var message = new HttpRequestMessage(HttpMethod.Post, "")
            {
                Content = content
            };

            authenticator.AddAuthInfo(message);

            // The token cancels the send only; the body read below is not given it.
            using var response = await client.SendAsync(message, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                throw new JsonException(
                    $"The response from {client.BaseAddress} was {response.StatusCode}");
            }

            return await response.Content.ReadAsStringAsync();
        }
    }

    /// <summary>
    /// Holds no state beyond the channel, so all network behaviour, including authentication and
    /// base address, comes from the channel supplied.
    /// </summary>
    public class MondayClient : IMondayClient
    {
        private IMondayClientChannel channel;

        public MondayClient(string apiKey)
        {
            this.channel = new MondayHttpChannel(apiKey);
        }

        public MondayClient(IMondayClientChannel channel)
        {
            this.channel = channel;
        }

        [Obsolete("todo: remove all sync methods, this is inherently async, just like HttpClient")]
        public string Query(string query)
        {
            return this.channel.Query(query);
        }

        public Task<string> QueryAsync(string query, CancellationToken cancellationToken)
        {
            return this.channel.QueryAsync(query, cancellationToken);
        }

        [Obsolete("todo: remove all sync methods, this is inherently async, just like HttpClient")]
        public void Run(string command)
        {
            this.Query(command);
        }

        [Obsolete("todo: remove all sync methods, this is inherently async, just like HttpClient")]
        public T Query<T>(string query, string subKey = "")
        {
            var jo = JObject.Parse(Query(query));
            // errors is checked before data, so a reply that carries both partial data and errors
            // still throws and the data is discarded.
            if (jo["errors"] != null)
            {
                throw new JsonException("The request was successful but contained errors: " +
                                        $"{JsonConvert.DeserializeObject(jo["errors"].ToString())}");
            }
            else if (jo["data"] == null)
            {
                throw new JsonException("The request was successful but contained no data. " +
                                        $"Response body: {jo}");
            }
            else
            {
                // With subKey "boards" the path becomes data.boards, so only that branch is mapped
                // onto T; an empty subKey maps the whole data object.
                return subKey == "" ? jo["data"].ToObject<T>() : jo.SelectToken("data." + subKey).ToObject<T>();
            }

        }

        [Obsolete("todo: remove all sync methods, this is inherently async, just like HttpClient")]
        public IEnumerable<T> QueryMultiple<T>(string query, string subKey)
        {
            var jo = JObject.Parse(Query(query));
            if (jo["errors"] != null)
            {
                throw new JsonException("The request was successful but contained errors: " +
                                        $"{JsonConvert.DeserializeObject(jo["errors"].ToString())}");
            }
            else if (jo["data"] == null)
            {
                throw new JsonException("The request was successful but contained no data");
            }
            else
            {
                // SelectTokens accepts JSONPath, so a subKey such as boards[*] yields one token
                // per board. The Select is lazy: each ToObject runs only when the result is
                // enumerated, so mapping failures surface there rather than in this call.
                return jo.SelectTokens("data." + subKey).Select(jo => jo.ToObject<T>());
            }
        }

        public async Task RunAsync(string command, CancellationToken cancellationToken)
        {
            // The reply text is dropped, so an errors member in a successful HTTP response goes
            // unnoticed; only a failed status, a transport failure or cancellation makes this
            // throw.
            await this.QueryAsync(command, cancellationToken);
        }

        public async Task<T> QueryAsync<T>(string query, string subKey = "", CancellationToken cancellationToken = default)
        {
            var response = await this.QueryAsync(query, cancellationToken);
            var jo = JObject.Parse(response);
            if (jo["errors"] != null)
            {
                throw new JsonException("The request was successful but contained errors: " +
                                        $"{JsonConvert.DeserializeObject(jo["errors"].ToString())}");
            }
            else if (jo["data"] == null)
            {
                throw new JsonException("The request was successful but contained no data. " +
                                        $"Response body: {jo}");
            }

            // Same mapping as the synchronous Query<T>: errors first, then data, then the optional
            // path under data.
            return subKey == "" ? jo["data"].ToObject<T>() : jo.SelectToken("data." + subKey).ToObject<T>();

        }

        public async Task<IEnumerable<T>> QueryMultipleAsync<T>(string query, string subKey, CancellationToken cancellationToken)
        {
            var response = await this.QueryAsync(query, cancellationToken);
            var jo = JObject.Parse(response);
            if (jo["errors"] != null)
            {
                throw new JsonException("The request was successful but contained errors: " +
                                        $"{JsonConvert.DeserializeObject(jo["errors"].ToString())}");
            }
            else if (jo["data"] == null)
            {
                throw new JsonException("The request was successful but contained no data");
            }


            return jo.SelectTokens("data." + subKey).Select(jo => jo.ToObject<T>());
        }
    }
}
