/*
 * Keeps credential byte blobs as files in a data store, one file per id. ConnectorApp hands it the
 * host's "Credentials" sub-store, so the file names there are the credential ids.
 */
using System.Collections.Generic;
using RalneRa.Apps.Contract;

namespace RalneRa.Connectors
{
    class CredentialsDataStore : ICredentialsDataStore
    {
        private readonly IDataStore dataStore;

        public CredentialsDataStore(IDataStore dataStore)
        {
            this.dataStore = dataStore;
        }

        public IEnumerable<string> GetStoredCredentialIds()
        {
            return this.dataStore.GetFiles("");
        }

        /// <summary>
        /// Returns false, and does not throw, when no file has that id.
        /// </summary>
        public bool RemoveCredentials(string id)
        {
            if (dataStore.FileExists(id))
            {
                dataStore.DeleteFile(id);
                return true;
            }
            return false;
        }

        public void SaveCredentials(string id, byte[] data)
        {
            this.dataStore.Save(id, data);
        }

        /// <summary>
        /// On a miss, bytes is set to null and the method returns false.
        /// </summary>
        public bool TryRead(string id, out byte[] bytes)
        {
            if (dataStore.FileExists(id))
            {
                bytes = dataStore.ReadAsBytes(id);
                return true;
            }
            bytes = null;
            return false;
        }
    }
}
