/*
 * Stores a username and password per qualified name as a "<name>.cred" JSON file, in a directory
 * that the constructor creates if it is missing. Only the password is encrypted: it is UTF-16
 * encoded, protected with DPAPI for the current user using fixed entropy, and stored as a byte
 * array beside the plain-text username. TryGetCredentials reverses these steps and turns any
 * failure into false.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RalneRa.Apps.Contract;

namespace RalneRa.Authentication
{
    public class CredentialsVault
    {
        /// <summary>
        /// Protect and Unprotect must use the same entropy, because a different value makes stored
        /// passwords unreadable.
        /// </summary>
        private readonly byte[] entropyBytes;
        private readonly Encoding encoding;

        public string DirectoryPath { get; }

        public CredentialsVault(string directoryPath)
        {
            encoding = Encoding.Unicode;
            // Placeholder entropy; supply the application's own value.
            entropyBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            DirectoryPath = directoryPath;
            if (!Directory.Exists(DirectoryPath))
                Directory.CreateDirectory(DirectoryPath);
        }

        public void RemoveCredentials(string qualifiedName)
        {
            File.Delete(GetFilePath(qualifiedName));
        }

        private string GetFilePath(string qualifiedName)
        {
            return Path.Combine(DirectoryPath, qualifiedName + ".cred");
        }

        public bool TryGetCredentials(string qualifiedName, out Credentials credentials)
        {
            try
            {
                var filepath = GetFilePath(qualifiedName);
                if (File.Exists(filepath))
                {
                    // Json.NET writes the byte array as a Base64 string and reads it back into the
                    // same shape. A file containing only "null" deserializes to null, and the
                    // resulting exception is caught below.
                    var connectionCredentials = JsonConvert.DeserializeObject<ProtectedConnectionCredentials>(File.ReadAllText(filepath));
                    var bytes = ProtectedData.Unprotect(
                        connectionCredentials.ProtectedPassword,
                        entropyBytes,
                        DataProtectionScope.CurrentUser
                    );
                    credentials = new Credentials
                    {
                        Username = connectionCredentials.Username,
                        Password = encoding.GetString(bytes)
                    };
                    return true;
                }
            }
            catch
            {
            }
            // Reached when the file is missing, or when reading, JSON parsing or unprotecting
            // throws, for example on malformed JSON or a file written under another Windows user.
            credentials = null;
            return false;
        }

        public void SetCredentials(Credentials credentials, string qualifiedName)
        {

            var protectedPassword = ProtectedData.Protect(
                encoding.GetBytes(credentials.Password),
                entropyBytes,
                DataProtectionScope.CurrentUser
            );

            string json = JsonConvert.SerializeObject(
                new ProtectedConnectionCredentials { Username = credentials.Username, ProtectedPassword = protectedPassword }
            );

            File.WriteAllText(GetFilePath(qualifiedName), json);
        }


        private class ProtectedConnectionCredentials
        {
            public string Username { get; set; }
            public byte[] ProtectedPassword { get; set; }
        }
    }
}
