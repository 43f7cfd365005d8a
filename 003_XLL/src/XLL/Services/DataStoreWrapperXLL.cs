/*
 * Routes file and folder change notifications from a data store through a sync runner instead of
 * handling them on the thread that raised them. Each override queues the base handler. The queued
 * call is wrapped so that any exception the handler throws is caught and discarded and never
 * reaches the runner.
 */
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using System;

namespace RalneRa.XLL.Services
{
    internal class DataStoreWrapperXLL : DataStoreMbroWrapper
    {
        private readonly ISyncRunner proxyActionsRunner;

        public DataStoreWrapperXLL(IDataStore store, ISyncRunner proxyActionsRunner) : base(store)
        {
            this.proxyActionsRunner = proxyActionsRunner;
        }

        public override void Store_FileDeleted(object sender, PathEventArgs e)
        {
            Enqueue(() => base.Store_FileDeleted(sender, e));
        }

        public override void Store_FileModified(object sender, PathEventArgs e)
        {
            Enqueue(() => base.Store_FileModified(sender, e));
        }

        public override void Store_FileMoved(object sender, PathMovedEventArgs e)
        {
            Enqueue(() => base.Store_FileMoved(sender, e));
        }

        public override void Store_FolderAdded(object sender, PathEventArgs e)
        {
            Enqueue(() => base.Store_FolderAdded(sender, e));
        }

        public override void Store_FolderDeleted(object sender, PathEventArgs e)
        {
            Enqueue(() => base.Store_FolderDeleted(sender, e));
        }

        public override void Store_FolderMoved(object sender, PathMovedEventArgs e)
        {
            Enqueue(() => base.Store_FolderMoved(sender, e));
        }

        private void Enqueue(Action a)
        {            
            // The lambda captures the sender and event args, so the base handler sees the same
            // values when it runs after the store's event has returned.
            proxyActionsRunner.Enqueue(() => { try { a(); } catch { } }, true);
        }

    }
}
