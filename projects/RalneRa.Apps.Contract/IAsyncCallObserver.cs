using System;

namespace RalneRa.Apps.Contract
{
    public interface IAsyncCallObserver
    {
        void Completed(object result);
        void Failed(Exception exception);

        event EventHandler Cancelled;
    }
}
