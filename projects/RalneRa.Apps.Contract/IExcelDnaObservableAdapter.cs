using System;

namespace RalneRa.Apps.Contract
{
    public interface IExcelDnaObservableAdapter
    {
        void SetResultObservable(IObservable<object> observable);
    }
}
