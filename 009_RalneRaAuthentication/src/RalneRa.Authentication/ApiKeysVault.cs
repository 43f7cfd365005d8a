/*
 * Keeps API keys as Windows DPAPI-encrypted files, one "<id>.apikey" file per id, in a directory
 * that the constructor creates if it is missing. A key is encoded as UTF-16 and protected with
 * fixed entropy under the current-user scope, so only the same Windows user with the same entropy
 * can read it back. TryGetKey reports any failure as false instead of throwing.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalneRa.Authentication
{
    public class ApiKeysVault
    {
        /// <summary>
        /// SetKey and TryGetKey must use the same entropy, because changing it makes existing files
        /// unreadable; TryGetKey then reports those files as false.
        /// </summary>
        private readonly byte[] entropyBytes;
        private readonly Encoding encoding;
        
        public string DirectoryPath { get; }

        public ApiKeysVault(string directoryPath)
        {
            encoding = Encoding.Unicode;
            // Placeholder entropy; supply the application's own value.
            entropyBytes = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            DirectoryPath = directoryPath;
            if (!Directory.Exists(DirectoryPath))
                Directory.CreateDirectory(DirectoryPath);
        }

        public void RemoveKey(string qualifiedName)
        {
            File.Delete(GetFilePath(qualifiedName));
        }

        string GetFilePath(string qualifiedName)
        {
            return Path.Combine(DirectoryPath, qualifiedName + ".apikey");
        }

        /// <summary>
        /// Any exception, such as a corrupt file or data protected by another user, is swallowed
        /// and yields false with a null key.
        /// </summary>
        public bool TryGetKey(string id, out string key)
        {
            try
            {
                string filepath = GetFilePath(id);

                if (File.Exists(filepath))
                {
                    byte[] data = File.ReadAllBytes(filepath);
                    key = encoding.GetString(ProtectedData.Unprotect(
                        data,
                        entropyBytes,
                        DataProtectionScope.CurrentUser
                    ));
                    return true;
                }
            }
            catch
            {
            }
            key = null;
            return false;
        }

        public void SetKey(string apiKey, string id)
        {

            var protectedKey = ProtectedData.Protect(
                encoding.GetBytes(apiKey),
                entropyBytes,
                DataProtectionScope.CurrentUser
            );


            File.WriteAllBytes(GetFilePath(id), protectedKey);
        }
    }
}
