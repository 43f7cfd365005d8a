/*
 * Holds proxy and credential settings; credentials default to the current user's, and Host
 * defaults to empty.
 */
namespace Torbenex.Client.Http
{
    public class TorbenexHttpClientSettings
    {
        public bool UseProxy { get; set; }

        public bool UseDefaultCredentials { get; set; } = true;

        public string Host { get; set; } = "";

        public int Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
