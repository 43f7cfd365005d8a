/*
 * Decorates an IExcelAccessor so every Application it hands out, through the property, Enqueue,
 * Eval or Run, is first wrapped by SyndicatedAsyncEventsExcelPIAProxy with this instance's events
 * dispatcher, locator and sync runner. Otherwise calls pass straight to the inner accessor, so
 * queuing and threading follow its rules.
 */
using System;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools.Excel;

namespace RalneRa.Runtime.AppRunner;

internal class ProxiedExcelAccessor : IExcelAccessor
{
    private readonly IExcelAccessor inner;
    private readonly IExcelEventsDispatcher eventsDispatcher;
    private readonly ExcelObjectLocator locator;
    private readonly ISyncRunner syncRunner;

    public ProxiedExcelAccessor(IExcelAccessor inner, IExcelEventsDispatcher eventsDispatcher, ExcelObjectLocator locator, ISyncRunner syncRunner)
    {
        this.inner = inner;
        this.eventsDispatcher = eventsDispatcher;
        this.locator = locator;
        this.syncRunner = syncRunner;
    }

    public Application Application => Wrap(inner.Application);
    public void Enqueue(Action<Application> action, bool runImmediatelyIfPossible)
    {
        inner.Enqueue(a => action(Wrap(a)), runImmediatelyIfPossible);
    }

    public T Eval<T>(Func<Application, T> func) => inner.Eval<T>(a=>func(Wrap(a)));

    public void Run(Action<Application> action)
    {
        inner.Run(a=>action(Wrap(a)));
    }

    /// <summary>
    /// The result is cast back to Application, so the wrap must return an object implementing that
    /// interface.
    /// </summary>
    private Application Wrap(Application a) => (Application)SyndicatedAsyncEventsExcelPIAProxy.Wrap(a, eventsDispatcher, locator, typeof(Application), syncRunner);
}
