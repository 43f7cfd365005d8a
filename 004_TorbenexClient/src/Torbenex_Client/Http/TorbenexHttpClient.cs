/*
 * Wraps the licensing server's HTTP endpoints: key and credential activation, transfer and
 * activation requests, heartbeats and license lookup. Every call builds a fresh HttpClient through
 * CreateClient and disposes it when the call ends. That client uses the instance's serverUrl as
 * base address and the static ProxySettings shared by all instances. Requests carry product, hwid,
 * username and feature set as form fields or query strings, and license and heartbeat bodies are
 * deserialized from JSON with Newtonsoft. Synchronous methods block on Task.Result, so their
 * failures arrive wrapped in AggregateException; the async twins throw the inner exception
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torbenex;
using Newtonsoft.Json;

namespace Torbenex.Client.Http
{
    public class TorbenexHttpClient
    {
        /// <summary>
        /// Static and mutable, so a change made here applies to the next request of every
        /// TorbenexHttpClient instance, not just one.
        /// </summary>
        public static TorbenexHttpClientSettings ProxySettings { get; } = new TorbenexHttpClientSettings();
        private readonly string serverUrl;

        /// <summary>
        /// The URL is only parsed in CreateClient, so a malformed value fails on the first request
        /// rather than here. A base path without a trailing slash loses its last segment when
        /// relative paths such as api/licensing are resolved against it.
        /// </summary>
        public TorbenexHttpClient(string serverUrl = "https://licensing.example/")
        {
            this.serverUrl = serverUrl;
        }

        private HttpClient CreateClient()
        {
            if (ProxySettings.UseProxy)
            {
                return new HttpClient(
                    new HttpClientHandler
                    {
                        Proxy = new WebProxy
                        {
                            Address = new Uri($"http://{ProxySettings.Host}:{ProxySettings.Port}"),
                            UseDefaultCredentials = ProxySettings.UseDefaultCredentials,
                            Credentials = new NetworkCredential(ProxySettings.Username, ProxySettings.Password)
                        }
                    })
                {
                    BaseAddress = new Uri(serverUrl)
                };
            }
            return new HttpClient
            {
                BaseAddress = new Uri(serverUrl)
            };
        }

        /// <summary>
        /// Thrown when the server answers 409 Conflict to Activate with credentials or to
        /// ActivateAsync.
        /// </summary>
        public class KeySlotsTakenException : Exception
        {
            public KeySlotsTakenException()
            {
            }
        }

        /// <summary>
        /// Makes two round trips on one client. The email and password go as a query string to
        /// api/auth, whose whole body is used as a bearer token; then the activation form is posted
        /// with that token.
        /// </summary>
        public License Activate(Guid productId, string hwid, string username, long requestedFeatures, string email, string password)
        {
            var getTokenParameters = System.Web.HttpUtility.ParseQueryString(String.Empty);
            getTokenParameters.Add("email", email);
            getTokenParameters.Add("password", password);
            using (HttpClient client = CreateClient())
            {
                var authTask = client.GetStringAsync($"api/auth?{getTokenParameters}");
                // GetStringAsync throws on a non-success status, so a rejected login never reaches
                // the activation post.
                var authToken = authTask.Result;

                var postContent = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("ProductId", productId.ToString()),
                    new KeyValuePair<string, string>("Hwid", hwid),
                    new KeyValuePair<string, string>("Username", username),
                    new KeyValuePair<string, string>("FeatureSet", requestedFeatures.ToString()),
                });

                // Clearing first leaves this Authorization header as the only default header on
                // the client.
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);

                var activationResult = client.PostAsync("api/licensing/activate-by-credentials", postContent).Result;
                // Only 409 is singled out. Any other status has its body parsed as a license, and
                // an empty body ends in the ArgumentException from ParseLicenseFromJson.
                if (activationResult.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    throw new KeySlotsTakenException();
                }
                string jsonResponse = activationResult.Content.ReadAsStringAsync().Result;

                return ParseLicenseFromJson(jsonResponse);
            }
        }

        public License Activate(Guid productId, string hwid, string username, long requestedFeatures, Guid keyid)
        {
            var postContent = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ProductId", productId.ToString()),
                new KeyValuePair<string, string>("Hwid", hwid),
                new KeyValuePair<string, string>("Username", username),
                new KeyValuePair<string, string>("FeatureSet", requestedFeatures.ToString()),
                new KeyValuePair<string, string>("KeyId", keyid.ToString())
            });
            using (var client = CreateClient())
            {
                HttpResponseMessage response = client.PostAsync("api/licensing", postContent).Result;
                string jsonResponse = response.Content.ReadAsStringAsync().Result;

                // Any status other than 200, 409 included, becomes an UnauthorizedAccessException
                // whose message is the server's response body.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new System.UnauthorizedAccessException(jsonResponse);
                }

                return ParseLicenseFromJson(jsonResponse);
            }
        }

        /// <summary>
        /// Sends the same form and endpoint as the synchronous key activation, but only 409 is
        /// checked; other non-success statuses go on to JSON parsing.
        /// </summary>
        public async Task<License> ActivateAsync(Guid productId, string hwid, string username, long requestedFeatures, Guid keyid)
        {
            var postContent = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ProductId", productId.ToString()),
                new KeyValuePair<string, string>("Hwid", hwid),
                new KeyValuePair<string, string>("Username", username),
                new KeyValuePair<string, string>("FeatureSet", requestedFeatures.ToString()),
                new KeyValuePair<string, string>("KeyId", keyid.ToString())
            });
            using (var client = CreateClient())
            {
                // ConfigureAwait(true) resumes on the captured context, so a UI caller continues
                // on its own thread after each await.
                HttpResponseMessage response = await client.PostAsync("api/licensing", postContent).ConfigureAwait(true);
                if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    throw new KeySlotsTakenException();
                }
                string jsonResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(true);

                return ParseLicenseFromJson(jsonResponse);
            }
        }

        /// <summary>
        /// Posts the transfer form with the owner's email; only the status is checked, and the
        /// response body is never read.
        /// </summary>
        public void RequestTransfer(Guid productId, string hwid, string username, long requestedFeatures, string ownerEmail)
        {
            var postContent = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ProductId", productId.ToString()),
                new KeyValuePair<string, string>("Hwid", hwid),
                new KeyValuePair<string, string>("Username", username),
                new KeyValuePair<string, string>("FeatureSet", requestedFeatures.ToString()),
                new KeyValuePair<string, string>("OwnerEmail", ownerEmail),
            });

            using (var client = CreateClient())
            {
                HttpResponseMessage response = client.PostAsync("api/licensing/request-transfer", postContent).Result;
                // Any non-2xx status becomes a plain Exception with a fixed message, so the
                // server's reason is not passed on to the caller.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Failed to send transfer request");
                }
            }
        }

        public async Task RequestTransferAsync(Guid productId, string hwid, string username, long requestedFeatures, string ownerEmail)
        {
            var postContent = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ProductId", productId.ToString()),
                new KeyValuePair<string, string>("Hwid", hwid),
                new KeyValuePair<string, string>("Username", username),
                new KeyValuePair<string, string>("FeatureSet", requestedFeatures.ToString()),
                new KeyValuePair<string, string>("OwnerEmail", ownerEmail),
            });

            using (var client = CreateClient())
            {
                HttpResponseMessage response = await client.PostAsync("api/licensing/request-transfer", postContent).ConfigureAwait(true);
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Failed to send transfer request");
                }
            }
        }

        /// <summary>
        /// The response body is read and discarded and its status is never examined, so only
        /// transport errors surface from this call.
        /// </summary>
        public void RequestActivation(Guid productId, string hwid, string username, long requestedFeatures, Guid keyId)
        {
            var postContent = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ProductId", productId.ToString()),
                new KeyValuePair<string, string>("Hwid", hwid),
                new KeyValuePair<string, string>("Username", username),
                new KeyValuePair<string, string>("FeatureSet", requestedFeatures.ToString()),
                new KeyValuePair<string, string>("KeyId", keyId.ToString()),
            });

            using (var client = CreateClient())
            {
                _ = client.PostAsync("api/licensing/request-activation", postContent).Result.Content.ReadAsStringAsync().Result;
            }
        }

        public async Task RequestActivationAsync(Guid productId, string hwid, string username, long requestedFeatures, Guid keyId)
        {
            var postContent = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("ProductId", productId.ToString()),
                new KeyValuePair<string, string>("Hwid", hwid),
                new KeyValuePair<string, string>("Username", username),
                new KeyValuePair<string, string>("FeatureSet", requestedFeatures.ToString()),
                new KeyValuePair<string, string>("KeyId", keyId.ToString()),
            });

            using (var client = CreateClient())
            {
                await (await client.PostAsync("api/licensing/request-activation", postContent)).Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Looks up heartbeat data for a license id and signature. The status is not checked, so an
        /// error body is handed straight to the JSON deserializer.
        /// </summary>
        public HeartbeatData Heartbeat(Guid licenseId, string signature)
        {
            var parameters = System.Web.HttpUtility.ParseQueryString(String.Empty);
            // The collection from ParseQueryString URL-encodes the signature when it is turned
            // into the query string.
            parameters["signature"] = signature;

            using (var client = CreateClient())
            {
                var task = client.GetAsync($"api/licensing/{licenseId}/heartbeat?{parameters}");
                var response = task.Result;
                string jsonResponse = response.Content.ReadAsStringAsync().Result;

                return ParseHeartbeatFromJson(jsonResponse);
            }
        }

        public async Task<HeartbeatData> HeartbeatAsync(Guid licenseId, string signature)
        {
            var parameters = System.Web.HttpUtility.ParseQueryString(String.Empty);
            parameters["signature"] = signature;

            using (var client = CreateClient())
            {
                // Without ConfigureAwait, these awaits also resume on the captured context by
                // default.
                var response = await client.GetAsync($"api/licensing/{licenseId}/heartbeat?{parameters}");
                string jsonResponse = await response.Content.ReadAsStringAsync();

                return ParseHeartbeatFromJson(jsonResponse);
            }
        }

        /// <summary>
        /// Finds an existing license with a GET to api/licensing/find rather than activating. The
        /// four values are form-encoded and appended as the query string.
        /// </summary>
        public License GetLicense(Guid productId, long featureSet, string hwid, string username)
        {
            string formEncoded;
            using (var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "productId", productId.ToString()},
                { "featureSet", featureSet.ToString()},
                { "hwid", hwid},
                { "username", username},
            }))
            {
                // FormUrlEncodedContent escapes each value; for example, the username CORP\alice
                // becomes CORP%5Calice.
                formEncoded = content.ReadAsStringAsync().Result;
            }

            using (var client = CreateClient())
            {
                var licenseDataTask = client.GetAsync("api/licensing/find?" + formEncoded);
                var licenseData = licenseDataTask.Result;

                string jsonResponse = licenseData.Content.ReadAsStringAsync().Result;

                return ParseLicenseFromJson(jsonResponse);
            }
        }

        public async Task<License> GetLicenseAsync(Guid productId, long featureSet, string hwid, string username)
        {
            string formEncoded;
            using (var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "productId", productId.ToString()},
                { "featureSet", featureSet.ToString()},
                { "hwid", hwid},
                { "username", username},
            }))
            {
                formEncoded = await content.ReadAsStringAsync();
            }

            using (var client = CreateClient())
            {
                var response = await client.GetAsync("api/licensing/find?" + formEncoded);

                string jsonResponse = await response.Content.ReadAsStringAsync();

                return ParseLicenseFromJson(jsonResponse);
            }
        }

        private License ParseLicenseFromJson(string jsonResponse)
        {
            // Only null or empty bodies are rejected here, with a lookup-style message even when
            // the empty body came from an activation call. Any other text goes to Newtonsoft,
            // which throws a JsonException on malformed JSON.
            if (string.IsNullOrEmpty(jsonResponse))
            {
                throw new ArgumentException("Could not find license!");
            }
            return JsonConvert.DeserializeObject<License>(jsonResponse);
        }

        private HeartbeatData ParseHeartbeatFromJson(string jsonResponse)
        {
            // Unlike ParseLicenseFromJson, there is no empty-body check before deserializing.
            return JsonConvert.DeserializeObject<HeartbeatData>(jsonResponse);
        }
    }
}
