/*
 * Re-raises an event source's events through the sync runner's Enqueue instead of directly in the
 * inner handler, passing the same arguments unchanged.
 */
using RalneRa.Runtime.Library.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.Runtime.AppRunner;

internal class SyncEventNotifierWrapper : IEventSource
{
    private readonly IEventSource inner;
    private readonly ISyncRunner syncRunner;

    public SyncEventNotifierWrapper(IEventSource inner, ISyncRunner syncRunner)
    {
        this.inner = inner;
        this.syncRunner = syncRunner;
        this.inner.Occurred += Inner_Occurred;
    }

    private void Inner_Occurred(object sender, EventOccurredEventArgs e)
    {
        // Occurred is read when the queued action runs, not when the inner event fired.
        syncRunner.Enqueue(() => Occurred?.Invoke(this, e),true);
    }

    public event System.EventHandler<EventOccurredEventArgs>? Occurred;

    public virtual void Dispose()
    {
        inner.Dispose();
    }
}
