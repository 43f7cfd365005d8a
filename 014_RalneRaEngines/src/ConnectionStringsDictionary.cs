/*
 * Two-level map from a script type to named connection strings. Every method goes through
 * GetConnectionStringsFor, which creates and stores an empty inner dictionary for an unknown
 * script type, so even reads such as GetConnectionStringNames add an entry.
 */
using System;
using System.Collections.Generic;
using RalneRa.Apps.Contract;

namespace RalneRa.Engines
{
    [Serializable]
    public class ConnectionStringsDictionary : Dictionary<string, Dictionary<string, string>>
    {
        public IEnumerable<string> GetConnectionStringNames(string scriptType)
        {
            return GetConnectionStringsFor(scriptType).Keys;
        }

        /// <summary>
        /// A missing name throws ArgumentException unless returnNullIfNotFound is true, in which
        /// case null is returned instead.
        /// </summary>
        public string GetConnectionString(string scriptType, string connectionStringName, bool returnNullIfNotFound = false)
        {
            if (GetConnectionStringsFor(scriptType).TryGetValue(connectionStringName, out var connectionString))
                return connectionString;

            if (returnNullIfNotFound)
                return null;

            throw new ArgumentException("Cannot find connection string " + connectionStringName + ", type = " + scriptType);
        }

        public void SetConnectionString(string scriptType, string connectionStringName, string connectionString)
        {
            GetConnectionStringsFor(scriptType)[connectionStringName] = connectionString;
        }

        public Dictionary<string, string> GetConnectionStringsFor(string scriptType)
        {
            if (TryGetValue(scriptType, out var groupConnectionStrings))
                return groupConnectionStrings;

            return this[scriptType] = new Dictionary<string, string>();
        }
    }
}
