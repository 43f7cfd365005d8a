/*
 * Builds the remotes from CreateRemotes on first access and indexes them by name; duplicate names
 * make that first access throw, and GetRemote throws KeyNotFoundException for an unknown name.
 */
namespace RalneRa.Connectors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class RemotesList
    {
        private Lazy<Dictionary<string, Remote>> lazyRemotesList;

        protected abstract IEnumerable<Remote> CreateRemotes();

        public RemotesList()
        {
            this.lazyRemotesList = new Lazy<Dictionary<string, Remote>>(() =>
                this.CreateRemotes().ToDictionary(p => p.Name, p => p));
        }

        public Remote GetRemote(string name)
        {
            return this.lazyRemotesList.Value[name];
        }

        public IEnumerable<Remote> Remotes => this.lazyRemotesList.Value.Values;
    }
}
