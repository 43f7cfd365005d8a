using System;

namespace RalneRa.Apps.Contract
{
    public interface IValueStream : IObservable<object>
    {
        IValueStream Map(Func<object, object> func);
    }
}
