using System;
using Microsoft.Office.Interop.Excel;

namespace RalneRa.Apps.Contract
{
    public interface IExcelAccessor
    {
        Application Application { get; }

        void Enqueue(Action<Application> action, bool sync = true);

        T Eval<T>(Func<Application, T> func);

        void Run(Action<Application> action);
    }
}
