using System;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;

namespace RalneRa.Tests.Excel
{
    // Reaches the in-memory Excel directly, on the test's thread.
    internal class StandInExcelAccessor : IExcelAccessor
    {
        public StandInExcelAccessor(Application application)
        {
            Application = application;
        }

        public Application Application { get; }

        public void Enqueue(Action<Application> action, bool sync = true) => action(Application);

        public T Eval<T>(Func<Application, T> func) => func(Application);

        public void Run(Action<Application> action) => action(Application);
    }
}
