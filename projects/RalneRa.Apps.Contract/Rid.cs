using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class Rid
    {
        public Rid(string storeKind, string storeName, string path)
        {
            StoreKind = storeKind;
            StoreName = storeName;
            Path = path;
        }

        public string StoreKind { get; }
        public string StoreName { get; }
        public string Path { get; }
    }
}
