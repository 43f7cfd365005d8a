/*
 * Fetches release-package metadata over HTTP and turns the JSON responses into ReleasePackage
 * objects. Both query methods send a GET through one shared HttpClient and hand the response body
 * to Newtonsoft.Json. The client is created once in the constructor and lives until Dispose
 * releases it.
 */
namespace Torbenex.Client.Http
{
    using System;
    using System.Collections.Generic;
    using global::System.Net.Http;
    using global::System.Threading.Tasks;

    using Newtonsoft.Json;

    /// <summary>
    ///    Client used to retrieve information about packages and releases
    /// </summary>
    public class DeploymentClient : IDisposable
    {
        /// <summary>
        /// Created in the constructor, shared by every request and released only through Dispose.
        /// </summary>
        readonly HttpClient httpClient;

        public DeploymentClient(
            string serverUrl = @"https://licensing.example/")
        {
            // The query paths start with "/", so they resolve from the root of this host and any
            // path segment in serverUrl is dropped.
            httpClient = new HttpClient { BaseAddress = new Uri(serverUrl) };
        }

        public async Task<ReleasePackage> GetLatestPackageAsync(Guid productId, bool includePreRelease)
        {
            // The bool is formatted into the query string as "True" or "False" and sent under the
            // name includeDrafts.
            var result =
                await httpClient.GetAsync(
                    $"/api/releases/{productId}/latest?includeDrafts={includePreRelease}");
            // The response body is deserialized as it is, whatever the status code.
            return JsonConvert.DeserializeObject<ReleasePackage>(await result.Content.ReadAsStringAsync());
        }

        public async Task<IEnumerable<ReleasePackage>> GetPackagesAsync(Guid productId, bool includePreRelease)
        {
            var result =
                await httpClient.GetAsync($"/api/releases/{productId}?includeDrafts={includePreRelease}");
            return JsonConvert.DeserializeObject<IEnumerable<ReleasePackage>>(await result.Content.ReadAsStringAsync());
        }

        #region IDisposable Support
        /// <summary>
        /// Stops a second Dispose call from disposing the HttpClient again.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the managed HttpClient is released, and only when called from
                    // Dispose().
                    httpClient.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime that no finalizer needs to run for this instance.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
