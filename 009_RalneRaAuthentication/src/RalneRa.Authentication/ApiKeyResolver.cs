/*
 * Finds a working API key for an id by trying the key stored in the vault first, then walking the
 * enumerator's candidates; the first candidate the callback accepts is saved under that id.
 */
using System.Collections.Generic;

namespace RalneRa.Authentication
{
    class ApiKeyResolver
    {
        readonly ApiKeysVault vault;
        readonly IApiKeyEnumerator enumerator;

        public ApiKeyResolver(ApiKeysVault vault, IApiKeyEnumerator enumerator)
        {
            this.vault = vault;
            this.enumerator = enumerator;
        }

        public void ApplyKey(string id, System.Func<string, bool> tryApply)
        {
            if (vault.TryGetKey(id, out string key) && tryApply(key))
                return;
            // A stored key that the callback rejects is not removed. It is overwritten only if a
            // candidate succeeds, and the method throws if none does.
            while (enumerator.Next(out key))
                if (tryApply(key))
                {
                    vault.SetKey(key, id);
                    return;
                }
            throw new KeyNotFoundException();
        }
    }
}
