/*
 * Wraps Excel and Office COM objects, plus enumerators, in transparent proxies that forward each
 * member call to the real object by reflection. Arguments that are themselves proxies are
 * unwrapped first, and returned COM objects and by-ref values are wrapped again, so callers only
 * ever hold proxies. Calls to event add and remove accessors never reach the COM object: handlers
 * are kept in a static set keyed by a shared notifier obtained from the events dispatcher and
 * wrapped in several decorators, and when that notifier fires every stored handler is invoked. The
 * proxy map, the notifier cache, the subscription sets and the ShuttingDown flag are static and
 * shared by all proxies; Wrap is the only way to create one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop.Forms;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library.Excel;
using RalneRa.Tools;
using RalneRa.Tools.Excel;

namespace RalneRa.Runtime.AppRunner
{
    /// <summary>
    /// RealProxy whose transparent proxy impersonates a PIA interface; Invoke receives every call
    /// made on that transparent proxy.
    /// </summary>
    internal class SyndicatedAsyncEventsExcelPIAProxy : RealProxy
    {
        /// <summary>
        /// Key for the notifier cache; default struct equality compares the three strings by value,
        /// so the same kind, id and event name always find the same cached notifier.
        /// </summary>
        private struct EventNotifierId
        {
            public EventNotifierId(string targetKind, string targetId, string eventId)
            {
                TargetKind = targetKind;
                TargetId = targetId;
                EventId = eventId;
            }

            public string TargetKind { get; }
            public string TargetId { get; }
            public string EventId { get; }
        }
        /// <summary>
        /// Maps each transparent proxy to the raw COM object it wraps, without keeping the proxy
        /// alive; Invoke uses it to pass raw objects, not proxies, into COM calls.
        /// </summary>
        private static ConditionalWeakTable<object, object> tproxyToOriginalMap = new ConditionalWeakTable<object, object>();

        private object instance;
        private readonly IExcelEventsDispatcher excelEventsDispatcher;
        private readonly ExcelObjectLocator excelObjectLocator;
        /// <summary>
        /// While set, Invoke forwards nothing: void calls complete with no effect and calls that
        /// return a value throw.
        /// </summary>
        public static bool ShuttingDown = false;
        /// <summary>
        /// Cache of decorated notifiers shared across all proxies; it is read and changed only
        /// while the subscriptions lock is held, since GetNotifier is only called inside that lock.
        /// </summary>
        private static Dictionary<EventNotifierId, IEventSource> notifiers = new Dictionary<EventNotifierId, IEventSource>();

        /// <summary>
        /// Returns the value unchanged when it is null or is neither a COM object nor an
        /// IEnumerator (a string or int return passes straight through); otherwise a fresh proxy is
        /// built on each call, so wrapping the same COM object twice gives two distinct proxies.
        /// </summary>
        public static object Wrap(
            object instance, 
            IExcelEventsDispatcher excelEventsDispatcher, 
            ExcelObjectLocator excelObjectLocator,
            Type impersonatedType,
            ISyncRunner syncRunner)
        {
            if (instance == null 
                || !instance.GetType().IsCOMObject 
                && !(instance is IEnumerator))
            {
                return instance;
            }
            
            // The declared type is often just object, so the concrete PIA interface is resolved
            // from the instance itself.
            impersonatedType = GetImpersonatedType(instance, impersonatedType);
            var tproxy = new SyndicatedAsyncEventsExcelPIAProxy(
                instance, 
                excelEventsDispatcher, 
                excelObjectLocator, 
                impersonatedType,
                syncRunner).GetTransparentProxy();
            // Recorded so that passing this proxy back into another call hands the COM object its
            // own raw object.
            tproxyToOriginalMap.Add(tproxy, instance);
            return tproxy;
        }


        /// <summary>
        /// Stores the collaborators and builds lookup tables from the events interface, so Invoke
        /// can tell event accessors from ordinary members by their MethodBase alone.
        /// </summary>
        private SyndicatedAsyncEventsExcelPIAProxy(
            object instance, 
            IExcelEventsDispatcher excelEventsDispatcher, 
            ExcelObjectLocator excelObjectLocator, 
            Type impersonatedType,
            ISyncRunner syncRunner) : base(impersonatedType)
        {
            CreatedRcwRegistry.Add(instance);

            this.instance = instance;
            this.excelEventsDispatcher = excelEventsDispatcher;
            this.excelObjectLocator = excelObjectLocator;
            this.syncRunner = syncRunner;

            var eventsType = GetEventsType(instance, impersonatedType);

            // ToDictionary throws if two events share a name.
            events = eventsType.GetEvents().ToDictionary(e => e.Name, e => e);
            // Each add_X accessor is mapped to the event named X; for example add_Change resolves
            // to the Change EventInfo.
            subscribeMethods = eventsType.GetMethods()
                .Where(m => m.Name.StartsWith("add_"))
                .ToDictionary(m => (MethodBase) m, m => events[m.Name.Substring("add_".Length)]);
            unSubscribeMethods = eventsType.GetMethods()
                .Where(m => m.Name.StartsWith("remove_"))
                .ToDictionary(m => (MethodBase) m, m => events[m.Name.Substring("remove_".Length)]);
        }

        /// <summary>
        /// Picks the interface the proxy will impersonate; the explicit checks run in order and the
        /// first match wins, which matters because an RCW may answer several of them.
        /// </summary>
        private static Type GetImpersonatedType(object instance, Type declaredType)
        {
            if (instance is Application)
            {
                return typeof(Application);
            }

            if (instance is Areas)
            {
                return typeof(Areas);
            }

            if (instance is Workbook)
            {
                return typeof(Workbook);
            }

            if (instance is Workbooks)
            {
                return typeof(Workbooks);
            }

            if (instance is Worksheet)
            {
                return typeof(Worksheet);
            }

            if (instance is Sheets)
            {
                return typeof(Sheets);
            }

            if (instance is Worksheets)
            {
                return typeof(Worksheets);
            }

            if (instance is ListObject)
            {
                return typeof(ListObject);
            }

            if (instance is ListObjects)
            {
                return typeof(ListObjects);
            }

            if (instance is Filters)
            {
                return typeof(Filters);
            }

            if (instance is Filter)
            {
                return typeof(Filter);
            }

            if (instance is ListColumn)
            {
                return typeof(ListColumn);
            }

            if (instance is ListColumns)
            {
                return typeof(ListColumns);
            }

            if (instance is AutoFilter)
            {
                return typeof(AutoFilter);
            }

            if (instance is ListRow)
            {
                return typeof(ListRow);
            }

            if (instance is ListRows)
            {
                return typeof(ListRows);
            }

            if (instance is Range)
            {
                return typeof(Range);
            }

            if (instance is Ranges)
            {
                return typeof(Ranges);
            }

            if (instance is Name)
            {
                return typeof(Name);
            }

            if (instance is Names)
            {
                return typeof(Names);
            }

            if (instance is Shape)
            {
                return typeof(Shape);
            }

            if (instance is Shapes)
            {
                return typeof(Shapes);
            }

            if (instance is CustomXMLParts)
            {
                return typeof(CustomXMLParts);
            }

            if (instance is CustomXMLPart)
            {
                return typeof(CustomXMLPart);
            }

            if (instance is OLEObject)
            {
                return typeof(OLEObject);
            }

            if (instance is OLEObjects)
            {
                return typeof(OLEObjects);
            }

            if (instance is CommandButton)
            {
                return typeof(CommandButton);
            }

            if (instance is COMAddIn)
            {
                return typeof(COMAddIn);
            }

            if (instance is COMAddIns)
            {
                return typeof(COMAddIns);
            }

            if (instance is CommandBarButton)
            {
                return typeof(CommandBarButton);
            }

            if (instance is CommandBar)
            {
                return typeof(CommandBar);
            }

            if (instance is CommandBarControls)
            {
                return typeof(CommandBarControls);
            }

            if (instance is CommandBars)
            {
                return typeof(CommandBars);
            }

            // Fallback: build an IID-to-type table from the three interop assemblies, keeping only
            // interfaces with a non-empty GUID whose names have no underscore, are not Font and do
            // not look like IFoo; GroupBy keeps the first type per IID. The table is rebuilt on
            // every call.
            var iidToTypeMap = typeof(_Application).Assembly.ExportedTypes
                .Union(typeof(CommandButton).Assembly.ExportedTypes)
                .Union(typeof(CustomXMLParts).Assembly.ExportedTypes)
                .Where(t => !t.Name.Contains("_"))
                .Where(t => t.Name != "Font")
                // Type must be an interface with a valid GUID, otherwise we can't handle it anyway
                .Where(t => t.IsInterface && t.GUID != Guid.Empty)
                .Where(t => !Regex.IsMatch(t.Name, "^I[A-Z]"))
                .GroupBy(g => g.GUID)
                .ToDictionary(t => t.Key, t => t.First());

            // GetIUnknownForObject adds a reference, so it is released on both the success path
            // and the fall-through path below, and the pointer from each successful QueryInterface
            // is released too.
            var modopUnknown = Marshal.GetIUnknownForObject(instance);

            foreach (var pair in iidToTypeMap)
            {
                var guid = pair.Key;
                Marshal.QueryInterface(modopUnknown, ref guid, out var ifacePtr);

                if (ifacePtr != IntPtr.Zero)
                {
                    Marshal.Release(ifacePtr);
                    Marshal.Release(modopUnknown);
                    return pair.Value;
                }
            }
            Marshal.Release(modopUnknown);

            // With no interface found, only a specific declared type can be used; a bare object
            // type cannot be impersonated.
            if (declaredType == typeof(object))
                throw new NotSupportedException("Cannot find COM type for this object!");

            return declaredType;
        }

        /// <summary>
        /// These proxies cannot be marshaled to another remoting context.
        /// </summary>
        public override ObjRef CreateObjRef(Type requestedType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dispatches a call to the event path or the ordinary path and builds the ReturnMessage;
        /// ret stays null for void members, event accessors and calls skipped during shutdown.
        /// </summary>
        public override IMessage Invoke(IMessage message)
        {
            try
            {
                var tid = Thread.CurrentThread.ManagedThreadId;

                var methodCall = new MethodCallMessageWrapper((IMethodCallMessage)message);

                var mi = methodCall.MethodBase as MethodInfo;

                object ret = null;

                if (ShuttingDown)
                {
                    if (mi.ReturnType != typeof(void))
                    {
                        throw new Exception("Shutting down");
                    }
                }
                else
                {
                    if (methodCall.ArgCount > 0)
                    {
                        var pss = new ParameterModifier(methodCall.ArgCount);

                        var psss = new ParameterModifier[]{pss};
                        var j = 0;
                        foreach (var paramInfo in mi.GetParameters())
                        {
                            pss[j++] = paramInfo.ParameterType.IsByRef;
                        }
                    }

                    // Event accessors are recognized by MethodBase identity against the tables
                    // built in the constructor.
                    var addRemoveSubscriptionCheck = CheckForEventAddRemoveMethod(mi);
                    if (addRemoveSubscriptionCheck.IsEventMethod)
                    {
                        // An add or remove accessor takes exactly one argument, the handler;
                        // Single throws otherwise.
                        var handlerDelegate = (Delegate)methodCall.Args.Single();

                        // One lock guards both static dictionaries, subscriptions and notifiers,
                        // across all proxies.
                        lock (subscriptions)
                        if (addRemoveSubscriptionCheck.IsSubscription)
                        {
                            // The locator result is cast to a target identifier whose Kind and Id,
                            // together with the event name, select the shared notifier.
                            var target = (TargetIdentifier)excelObjectLocator.Wrap(instance);

                            var notifier = GetNotifier(target.Kind, target.Id, addRemoveSubscriptionCheck.EventInfo.Name);

                            // Handlers are a HashSet, so subscribing the same delegate twice
                            // stores it once, and a single removal then drops it completely.
                            if (subscriptions.TryGetValue(notifier, out var delegates))
                            {
                                delegates.Add(handlerDelegate);
                            }
                            else
                            {
                                subscriptions.Add(notifier, new HashSet<Delegate>{handlerDelegate});
                            }
                        }
                        else
                        {
                            // Removal looks only at the delegate, not at which event or object the
                            // accessor belongs to, so the handler leaves every notifier set that
                            // contains it; ToList snapshots the pairs because the dictionary is
                            // changed inside the loop.
                            foreach (var notifier in subscriptions
                                .Where(s => s.Value.Contains(handlerDelegate))
                                .ToList()
                            )
                            {
                                notifier.Value.Remove(handlerDelegate);

                                // No more subscribers for this notifier? Remove it.
                                if (!notifier.Value.Any())
                                {
                                    // With the last handler gone, the notifier is detached and
                                    // dropped from both caches, so a later subscription builds a
                                    // new decorator chain.
                                    var n = notifier.Key;
                                    n.Occurred -= NotifierOccurred;
                                    notifiers.Where(x => x.Value == n).ToList().ForEach(x => notifiers.Remove(x.Key));
                                    subscriptions.Remove(n);
                                }
                            }
                        }
                    }
                    else
                    {
                        // This is a regular method or property
                        var args = methodCall.Args.Select(arg => 
                            arg == null
                            || !tproxyToOriginalMap.TryGetValue(arg, out var orig) 
                                ? arg
                                : orig
                            ).ToArray(
                        );
                        // Exceptions from the COM member arrive wrapped in
                        // TargetInvocationException and are rethrown unchanged.
                        ret = mi.Invoke(instance, args);

                        // The declared return type is the fallback impersonation type when the
                        // returned object's interface cannot be found.
                        ret = Wrap(ret, excelEventsDispatcher, excelObjectLocator, mi.ReturnType, syncRunner);

                        // Index k keeps args aligned with the parameters, so only by-ref slots are
                        // wrapped again before being returned as out arguments.
                        var k = 0;
                        foreach (var param in mi.GetParameters())
                        {
                            if (param.ParameterType.IsByRef)
                            {
                                args[k] = Wrap(args[k], excelEventsDispatcher, excelObjectLocator, param.ParameterType, syncRunner);
                            }

                            k++;
                        }
                        // Assigned back so the ReturnMessage carries the wrapped by-ref values to
                        // the caller.
                        methodCall.Args = args;
                    }
                }

                return new ReturnMessage(ret, methodCall.Args, methodCall.ArgCount, methodCall.LogicalCallContext, methodCall);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks for a matching notifiers and reuses an existing instance, or 
        /// creates a new one, sets the link to the Excel event and adds it to the cache.
        /// </summary>
        private IEventSource GetNotifier(string kind, string id, string name)
        {
            // The chain runs from the dispatcher's notifier at the center outward through the
            // Mbro, sync, RCW-translator and wrapped-args decorators; only the outermost object is
            // cached and used as the subscriptions key, and its Occurred event is hooked once,
            // when it is created.
            var eventNotifierId = new EventNotifierId(kind, id, name);

            if (notifiers.TryGetValue(eventNotifierId, out var notifier))
            {
                return notifier;
            }
            
            notifier = excelEventsDispatcher.GetNotifier(kind, id, name);

            notifier = new EventNotifierMbroWrapper(notifier);

            notifier = new SyncEventNotifierWrapper(notifier, syncRunner);
            notifier = new EventNotifierTheirRcwToOurTranslatorDecorator(notifier, excelObjectLocator);

            notifier = new EventNotifierSyndicatedProxyWrappedArgsDecorator(
                notifier, 
                excelObjectLocator, 
                excelEventsDispatcher,
                syncRunner);

            notifier.Occurred += NotifierOccurred;

            return notifiers[eventNotifierId] = notifier;
        }

        /// <summary>
        /// Events declared by the events interface, keyed by name; the two tables below map
        /// accessors to these entries.
        /// </summary>
        private readonly Dictionary<string, EventInfo> events;
        private readonly Dictionary<MethodBase, EventInfo> subscribeMethods;
        private readonly Dictionary<MethodBase, EventInfo> unSubscribeMethods;
        /// <summary>
        /// Static, so handlers added through any proxy of the same target share one set under the
        /// same notifier.
        /// </summary>
        private static Dictionary<IEventSource, HashSet<Delegate>> subscriptions = new Dictionary<IEventSource, HashSet<Delegate>>();
        private readonly ISyncRunner syncRunner;

        /// <summary>
        /// Handlers are copied under the lock and invoked outside it, so a handler may subscribe or
        /// unsubscribe without altering the array being enumerated; a notifier with no entry
        /// returns at once.
        /// </summary>
        private void NotifierOccurred(object sender, EventOccurredEventArgs e)
        {
            var notifier = (IEventSource) sender;

            Delegate[] listeners;
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(notifier, out var delegates))
                    return;
                listeners = delegates.ToArray();
            }
            foreach (var listener in listeners)
            {
                // DynamicInvoke passes the event parameters positionally and wraps any handler
                // exception in TargetInvocationException.
                listener.DynamicInvoke(e.Parameters);
            }
        }


        /// <summary>
        /// Outcome of classifying a called method; NotAnEvent is a shared instance for ordinary
        /// members.
        /// </summary>
        private class EventSubscriptionCheckResult
        {
            public EventSubscriptionCheckResult(EventInfo eventInfo, bool isSubscription) 
                : this(true, eventInfo, isSubscription)
            {
            }
            
            private EventSubscriptionCheckResult(bool isEventMethod, EventInfo eventInfo, bool isSubscription)
            {
                IsEventMethod = isEventMethod;
                IsSubscription = isSubscription;
                EventInfo = eventInfo;
            }

            public bool IsEventMethod { get; }
            public bool IsSubscription { get; }
            public EventInfo EventInfo { get; }

            public static EventSubscriptionCheckResult NotAnEvent { get; } = new EventSubscriptionCheckResult(false, null, false);
        }

        /// <summary>
        /// Maps objects that raise events to the PIA events interface that declares them; any other
        /// type falls back to the impersonated interface, and if that declares no events, for
        /// example Range, every call takes the ordinary path.
        /// </summary>
        private static Type GetEventsType(object instance, Type impersonatedType)
        {
            if (instance is Application)
            {
                return typeof(AppEvents_Event);
            }

            if (instance is Workbook)
            {
                return typeof(WorkbookEvents_Event);
            }

            if (instance is Worksheet)
            {
                return typeof(DocEvents_Event);
            }

            if (instance is Chart)
            {
                return typeof(ChartEvents_Event);
            }

            if (instance is OLEObject)
            {
                return typeof(OLEObjectEvents_Event);
            }

            if (instance is QueryTable)
            {
                return typeof(RefreshEvents_Event);
            }

            if (instance is CommandButton)
            {
                return typeof(CommandButtonEvents_Event);
            }

            return impersonatedType;
        }

        /// <summary>
        /// A match in subscribeMethods means add, a match in unSubscribeMethods means remove, and
        /// no match means an ordinary member.
        /// </summary>
        private EventSubscriptionCheckResult CheckForEventAddRemoveMethod(MethodBase mi)
        {
            if (subscribeMethods.TryGetValue(mi, out var eventInfo))
            {
                return new EventSubscriptionCheckResult(eventInfo, true);
            }

            if (unSubscribeMethods.TryGetValue(mi, out eventInfo))
            {
                return new EventSubscriptionCheckResult(eventInfo, false);
            }

            return EventSubscriptionCheckResult.NotAnEvent;
        }
    }
}
