/*
 * Finds a username placeholder, written {username:name} or {username:name,scope}, and a {password}
 * placeholder in a connection string, and later puts real credentials in their place. The
 * constructor keeps the first regex match of each and sets IsTemplated only when both are found.
 * SetCredentials then rebuilds ConnectionString from the untouched template, which leaves
 * ConnectionString null until it is first called.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RalneRa.Engines
{
    internal class ConnectionStringTemplate
    {
        private readonly string templatedConnectionString;
        private readonly Match usernameMatch, passwordMatch;

        public string ConnectionString { get; private set; }

        public ConnectionStringTemplate(string templatedConnectionString)
        {
            this.templatedConnectionString = templatedConnectionString;
            // For "User={username:db,prod};Pwd={password}" this sets CredentialsName to "db" and
            // CredentialsStoreName to "db,prod"; without the optional ",scope" part the two names
            // are equal.
            this.usernameMatch = Regex.Match(templatedConnectionString, @"{username:(?'credentials_name'[A-z0-9_\-]+)(,(?'scope'[A-z0-9_\-]+))?}");
            this.passwordMatch = Regex.Match(templatedConnectionString, "{password}");
            
            if (usernameMatch.Success && passwordMatch.Success)
            {
                this.CredentialsName = usernameMatch.Groups["credentials_name"].Value;
                if (usernameMatch.Groups["scope"].Success)
                    this.CredentialsStoreName = CredentialsName + "," + usernameMatch.Groups["scope"].Value;
                else
                    this.CredentialsStoreName = CredentialsName;
                this.IsTemplated = true;
            }
            else
                this.IsTemplated = false;

        }

        public bool IsTemplated { get; }
        public string CredentialsName { get; }
        public string CredentialsStoreName { get; }

        public void SetCredentials(string username, string password)
        {
            // The later placeholder is replaced first, so the earlier match's Index still points
            // at the right place. For "U={username:a};P={password}", the password match at 17 is
            // replaced before the username match at 2 (length 12).
            var orderedIndices = new []
                {
                    new { index = usernameMatch, text = username },
                    new { index = passwordMatch, text = password }
                }
                .OrderByDescending(x => x.index.Index);

            // Each call starts again from the original template, so repeated calls with different
            // credentials never build on an earlier substitution.
            var stringBuilder = new StringBuilder(this.templatedConnectionString);
            foreach (var item in orderedIndices)
            {
                stringBuilder.Remove(item.index.Index, item.index.Length);
                stringBuilder.Insert(item.index.Index, item.text);
            }
            this.ConnectionString = stringBuilder.ToString();
        }
    }
}
