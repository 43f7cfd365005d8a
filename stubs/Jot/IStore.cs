// Stand-in for the Jot library (not served here): the store a Tracker reads and writes tracked values with.
using System.Collections.Generic;

namespace Jot.Storage
{
    public interface IStore
    {
        IDictionary<string, object> GetData(string id);
        void SetData(string id, IDictionary<string, object> values);
        void ClearData(string id);
        void ClearAll();
        IEnumerable<string> ListIds();
    }
}
