/*
 * Wraps Excel and Office COM objects in transparent proxies and routes their events through a
 * shared notification chain. A call on a proxy turns any proxy arguments back into the real
 * objects, invokes the real object, and wraps the COM results again, so callers only ever hold
 * proxies. Event add and remove calls never reach COM. Handlers are instead kept in static tables,
 * keyed by a notifier that is built once per target kind, target id and event name. Each event is
 * passed down that notifier's decorator chain: it is queued on the sync runner, its objects are
 * unwrapped by the object locator, and they are then re-wrapped as proxies. A registry records
 * every wrapped COM object so that all of them can be released when Excel shuts down. A small
 * accessor finds a workbook by its full name again on every use instead of keeping a reference to
 * it.
 */
#pragma warning disable CS1591
namespace RalneRa.Runtime.Library
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Runtime.InteropServices;
    using global::System.Text.RegularExpressions;
    using global::Microsoft.Office.Interop.Excel;
    using global::RalneRa.Apps.Contract;
    using global::RalneRa.Tools.Excel;

    /// <summary>
    /// Stores only the accessor and the workbook's full name, so each member finds the workbook
    /// again at the moment it runs rather than keeping a stale object.
    /// </summary>
    public class ByNameWorkbookAccessor : IWorkbookAccessor
    {
        private readonly IExcelAccessor excelAccessor;
        private readonly string fullName;

        public Workbook Workbook => GetWorkbook();

        /// <summary>
        /// Looks the workbook up through GetWorkbookOptional and passes a fallback to Reduce that
        /// produces null.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook GetWorkbook() => excelAccessor.Application.GetWorkbookOptional(fullName).Reduce(() => null);

        public ByNameWorkbookAccessor(IExcelAccessor excelAccessor, string fullName)
        {
            this.excelAccessor = excelAccessor;
            this.fullName = fullName;
        }

        /// <summary>
        /// The queued lambda ignores its argument and calls GetWorkbook, so the name is resolved
        /// when the queue runs the action, not when it is enqueued; this path goes through the
        /// optional lookup, unlike Eval and Run.
        /// </summary>
        public void Enqueue(Action<Workbook> action, bool runImmediatelyIfPossible)
        {
            excelAccessor.Enqueue(
                (a) => action(GetWorkbook()),
                runImmediatelyIfPossible
            );
        }

        /// <summary>
        /// Resolves the workbook with GetWorkbook(fullName) on the object that excelAccessor hands
        /// to the callback, not through the optional lookup that the Workbook property uses.
        /// </summary>
        public T Eval<T>(Func<Workbook, T> func)
        {
            return excelAccessor.Eval((a) => func(a.GetWorkbook(fullName)));
        }

        public void Run(Action<Microsoft.Office.Interop.Excel.Workbook> action)
        {
            excelAccessor.Run((a) => action(a.GetWorkbook(fullName)));
        }
    }

    [Serializable]
    public class EventOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Parameters is null when the caller leaves it out.
        /// </summary>
        public EventOccurredEventArgs(object source, object[] parameters = null)
        {
            Source = source;
            Parameters = parameters;
        }

        public object Source { get; }

        public object[] Parameters { get; }
    }

    /// <summary>
    /// Re-raises each event from the inner source through syncRunner.Enqueue with
    /// runImmediatelyIfPossible set to true; the sender seen by subscribers is this wrapper, not
    /// the inner source.
    /// </summary>
    internal class SyncEventNotifierWrapper : IEventSource, IDisposable
    {
        private readonly ISyncRunner syncRunner;
        private readonly IEventSource inner;

        public event EventHandler<EventOccurredEventArgs> Occurred;

        public SyncEventNotifierWrapper(IEventSource inner, ISyncRunner syncRunner)
        {
            this.inner = inner;
            this.syncRunner = syncRunner;
            this.inner.Occurred += this.Inner_Occurred;
        }

        private void Inner_Occurred(object sender, EventOccurredEventArgs e)
        {
            syncRunner.Enqueue(
                () => Occurred?.Invoke(this, e),
                true
            );
        }

        /// <summary>
        /// Only forwards disposal to the inner source; the handler attached in the constructor
        /// stays attached.
        /// </summary>
        public virtual void Dispose() => inner.Dispose();
    }

    /// <summary>
    /// Tracks every COM object that is wrapped. Until ReleaseAll runs, objects are kept in the
    /// list. After it runs, the closing flag makes each later Add release the object at once
    /// instead of keeping it.
    /// </summary>
    internal static class CreatedRcwRegistry
    {
        private static List<object> trackedRcws = new List<object>();
        private static bool closing = false;

        public static void Add(object obj)
        {
            lock (trackedRcws)
            {
                // A null or non-COM object is ignored, so callers can pass any value without
                // checking it first.
                if (obj != null && obj.GetType().IsCOMObject)
                {
                    if (closing)
                        Marshal.ReleaseComObject(obj);
                    else
                        trackedRcws.Add(obj);
                }
            }
        }

        /// <summary>
        /// Sets closing and releases the objects under the same lock, so an Add running at the same
        /// moment lands either in the snapshot or in the immediate-release branch.
        /// </summary>
        public static void ReleaseAll()
        {
            lock (trackedRcws)
            {
                closing = true;
                // Takes a snapshot with ToArray and passes each tracked object to
                // Marshal.ReleaseComObject.
                trackedRcws.ToArray().
                    ForEach(o => Marshal.ReleaseComObject(o));
            }
        }
    }

    /// <summary>
    /// Outermost link of the notifier chain. It turns the source and each parameter of an event
    /// into a proxy, and it is the sender that the proxy's NotifierOccurred uses as the key into
    /// subscriptions.
    /// </summary>
    internal sealed class EventNotifierSyndicatedProxyWrappedArgsDecorator
        : IEventSource, IDisposable
    {
        private readonly IEventSource inner;
        private readonly ExcelObjectLocator objectLocator;
        private readonly IExcelEventsDispatcher eventsDispatcher;
        private readonly ISyncRunner syncRunner;

        public event EventHandler<EventOccurredEventArgs> Occurred;

        public EventNotifierSyndicatedProxyWrappedArgsDecorator(
            IEventSource inner,
            ExcelObjectLocator objectLocator,
            IExcelEventsDispatcher eventsDispatcher,
            ISyncRunner syncRunner
        )
        {
            this.inner = inner;
            this.objectLocator = objectLocator;
            this.eventsDispatcher = eventsDispatcher;
            this.syncRunner = syncRunner;

            inner.Occurred += InnerOccurred;
        }

        private void InnerOccurred(object sender, EventOccurredEventArgs e) =>
            Occurred?.Invoke(this,
                new EventOccurredEventArgs(
                    Wrap(e.Source),
                    e.Parameters.Select(Wrap).ToArray()
                )
            );

        /// <summary>
        /// Uses typeof(object) as the declared type, so a COM argument whose interface cannot be
        /// found makes GetImpersonatedType throw, while non-COM values come back unchanged.
        /// </summary>
        private object Wrap(object obj) =>
            SyndicatedAsyncEventsExcelPIAProxy.Wrap(
                obj, eventsDispatcher, objectLocator, typeof(object), syncRunner
            );

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    /// <summary>
    /// Remoting RealProxy that stands in for one COM object. Every member call arrives in Invoke,
    /// which either records an event subscription or forwards the call to the wrapped instance.
    /// </summary>
    internal class SyndicatedAsyncEventsExcelPIAProxy : System.Runtime.Remoting.Proxies.RealProxy
    {
        /// <summary>
        /// While true, Invoke skips the real call: void members quietly do nothing and members that
        /// return a value throw.
        /// </summary>
        public static bool ShuttingDown = false;
        /// <summary>
        /// Maps each event name of the events type to its EventInfo; the two maps below link each
        /// add_ or remove_ accessor to its event, so that an accessor named add_Open maps to the
        /// event Open.
        /// </summary>
        private Dictionary<string, System.Reflection.EventInfo> events;
        private Dictionary<System.Reflection.MethodBase, System.Reflection.EventInfo> subscribeMethods;
        private Dictionary<System.Reflection.MethodBase, System.Reflection.EventInfo> unSubscribeMethods;
        private readonly IExcelEventsDispatcher excelEventsDispatcher;
        private readonly ExcelObjectLocator excelObjectLocator;
        private readonly ISyncRunner syncRunner;
        /// <summary>
        /// Maps each transparent proxy back to the object it wraps, so Invoke can hand the real
        /// object to COM. Keys are weak, so an entry goes away together with its proxy.
        /// </summary>
        private static System.Runtime.CompilerServices.ConditionalWeakTable
            <object, object
        > tproxyToOriginalMap = new System.Runtime.CompilerServices.ConditionalWeakTable
            <object, object
        >();

        private object instance;

        /// <summary>
        /// Shared by all proxies. It holds one decorated notifier per target kind, target id and
        /// event name, and it is only touched while subscriptions is locked.
        /// </summary>
        private static Dictionary<EventNotifierId, IEventSource>
            notifiers = new Dictionary<EventNotifierId, IEventSource>();
        /// <summary>
        /// For each outermost notifier, the handlers that callers have subscribed. A HashSet means
        /// that adding the same delegate twice leaves one entry, so that handler runs once per
        /// event.
        /// </summary>
        private static Dictionary<IEventSource, HashSet<Delegate>>
            subscriptions = new Dictionary<IEventSource, HashSet<Delegate>>();

        private SyndicatedAsyncEventsExcelPIAProxy(object instance, 
            IExcelEventsDispatcher excelEventsDispatcher, 
            ExcelObjectLocator excelObjectLocator, Type impersonatedType,
            ISyncRunner syncRunner)
            : base(impersonatedType)
        {
            // Registers the real object before anything else, so it is released by
            // CreatedRcwRegistry.ReleaseAll even if a later step throws.
            CreatedRcwRegistry.Add(instance);
            this.instance = instance;
            this.excelEventsDispatcher = excelEventsDispatcher;
            this.excelObjectLocator = excelObjectLocator;
            this.syncRunner = syncRunner;
            var ev = GetEventsType(instance, impersonatedType);

            // ToDictionary throws on a duplicate event name, and events[...] throws if an add_ or
            // remove_ method has no event of the matching name.
            events = ev.GetEvents().
                ToDictionary(e => e.Name, e => e);
            subscribeMethods = ev.GetMethods().
                Where(m => m.Name.StartsWith("add_")).
                ToDictionary(m => (System.Reflection.MethodBase)m, m => events[m.Name.Substring("add_".Length)]);
            unSubscribeMethods = ev.GetMethods().
                Where(m => m.Name.StartsWith("remove_")).
                ToDictionary(m => (System.Reflection.MethodBase)m, m => events[m.Name.Substring("remove_".Length)]);
        }

        /// <summary>
        /// Each call builds a new proxy, so wrapping the same object twice gives two distinct
        /// proxies that both map back to it.
        /// </summary>
        public static object Wrap(object instance,
            IExcelEventsDispatcher excelEventsDispatcher,
            ExcelObjectLocator excelObjectLocator,
            Type impersonatedType,
            ISyncRunner syncRunner
        )
        {
            // Null is returned as is, and so is any object that is neither a COM object nor an
            // IEnumerator. Enumerators are wrapped so that items taken from a COM collection come
            // out as proxies as well.
            if (instance == null || !instance.GetType().IsCOMObject && 
                !(instance is System.Collections.IEnumerator))
                return instance;

            // The type that the proxy claims to be decides which members callers can reach through
            // it.
            impersonatedType = GetImpersonatedType(instance, impersonatedType);

            var proxy = new SyndicatedAsyncEventsExcelPIAProxy(instance, 
                excelEventsDispatcher, excelObjectLocator,
                impersonatedType, syncRunner
            );

            var transparent = proxy.GetTransparentProxy();
            tproxyToOriginalMap.Add(transparent, instance);
            return transparent;
        }



        /// <summary>
        /// Tries the known interfaces in a fixed order and the first match wins. For example, an
        /// object that answers both Sheets and Worksheets is typed as Sheets, because that check
        /// comes first.
        /// </summary>
        private static Type GetImpersonatedType(object instance, Type declaredType)
        {
            if (instance is Microsoft.Office.Interop.Excel.Application)
                return typeof(Microsoft.Office.Interop.Excel.Application);

            if (instance is Microsoft.Office.Interop.Excel.Areas)
                return typeof(Microsoft.Office.Interop.Excel.Areas);

            if (instance is Microsoft.Office.Interop.Excel.Workbook)
                return typeof(Microsoft.Office.Interop.Excel.Workbook);

            if (instance is Microsoft.Office.Interop.Excel.Workbooks)
                return typeof(Microsoft.Office.Interop.Excel.Workbooks);

            if (instance is Microsoft.Office.Interop.Excel.Worksheet)
                return typeof(Microsoft.Office.Interop.Excel.Worksheet);

            if (instance is Microsoft.Office.Interop.Excel.Sheets)
                return typeof(Microsoft.Office.Interop.Excel.Sheets);

            if (instance is Microsoft.Office.Interop.Excel.Worksheets)
                return typeof(Microsoft.Office.Interop.Excel.Worksheets);

            if (instance is Microsoft.Office.Interop.Excel.ListObject)
                return typeof(Microsoft.Office.Interop.Excel.ListObject);

            if (instance is Microsoft.Office.Interop.Excel.ListObjects)
                return typeof(Microsoft.Office.Interop.Excel.ListObjects);

            if (instance is Microsoft.Office.Interop.Excel.Filters)
                return typeof(Microsoft.Office.Interop.Excel.Filters);

            if (instance is Microsoft.Office.Interop.Excel.Filter)
                return typeof(Microsoft.Office.Interop.Excel.Filter);

            if (instance is Microsoft.Office.Interop.Excel.ListColumn)
                return typeof(Microsoft.Office.Interop.Excel.ListColumn);

            if (instance is Microsoft.Office.Interop.Excel.ListColumns)
                return typeof(Microsoft.Office.Interop.Excel.ListColumns);

            if (instance is Microsoft.Office.Interop.Excel.AutoFilter)
                return typeof(Microsoft.Office.Interop.Excel.AutoFilter);

            if (instance is Microsoft.Office.Interop.Excel.ListRow)
                return typeof(Microsoft.Office.Interop.Excel.ListRow);

            if (instance is Microsoft.Office.Interop.Excel.ListRows)
                return typeof(Microsoft.Office.Interop.Excel.ListRows);

            if (instance is Microsoft.Office.Interop.Excel.Range)
                return typeof(Microsoft.Office.Interop.Excel.Range);

            if (instance is Microsoft.Office.Interop.Excel.Ranges)
                return typeof(Microsoft.Office.Interop.Excel.Ranges);

            if (instance is Microsoft.Office.Interop.Excel.Name)
                return typeof(Microsoft.Office.Interop.Excel.Name);

            if (instance is Microsoft.Office.Interop.Excel.Names)
                return typeof(Microsoft.Office.Interop.Excel.Names);

            if (instance is Microsoft.Office.Interop.Excel.Shape)
                return typeof(Microsoft.Office.Interop.Excel.Shape);

            if (instance is Microsoft.Office.Interop.Excel.Shapes)
                return typeof(Microsoft.Office.Interop.Excel.Shapes);

            if (instance is Microsoft.Office.Core.CustomXMLParts)
                return typeof(Microsoft.Office.Core.CustomXMLParts);

            if (instance is Microsoft.Office.Core.CustomXMLPart)
                return typeof(Microsoft.Office.Core.CustomXMLPart);

            if (instance is Microsoft.Office.Interop.Excel.OLEObject)
                return typeof(Microsoft.Office.Interop.Excel.OLEObject);

            if (instance is Microsoft.Office.Interop.Excel.OLEObjects)
                return typeof(Microsoft.Office.Interop.Excel.OLEObjects);

            if (instance is Microsoft.Vbe.Interop.Forms.CommandButton)
                return typeof(Microsoft.Vbe.Interop.Forms.CommandButton);

            if (instance is Microsoft.Office.Core.COMAddIn)
                return typeof(Microsoft.Office.Core.COMAddIn);

            if (instance is Microsoft.Office.Core.COMAddIns)
                return typeof(Microsoft.Office.Core.COMAddIns);

            if (instance is Microsoft.Office.Core.CommandBarButton)
                return typeof(Microsoft.Office.Core.CommandBarButton);

            if (instance is Microsoft.Office.Core.CommandBar)
                return typeof(Microsoft.Office.Core.CommandBar);

            if (instance is Microsoft.Office.Core.CommandBarControls)
                return typeof(Microsoft.Office.Core.CommandBarControls);

            if (instance is Microsoft.Office.Core.CommandBars)
                return typeof(Microsoft.Office.Core.CommandBars);


            // Fallback for objects matched by none of the checks above. It maps each interface
            // GUID exported by the three interop assemblies to one type and keeps the first type
            // for each GUID. The map is rebuilt on every call that reaches this point.
            var guidToType = typeof(Microsoft.Office.Interop.Excel._Application).Assembly.ExportedTypes.
                Union(typeof(Microsoft.Vbe.Interop.Forms.CommandButton).Assembly.ExportedTypes).
                Union(typeof(Microsoft.Office.Core.CustomXMLParts).Assembly.ExportedTypes).
                Where(t => !t.Name.Contains("_")). // Exclude interfaces like Excel._Workbook
                Where(t => t.Name != "Font"). // Exclude Excel.Font
                Where(t => t.IsInterface && t.GUID != Guid.Empty).
                Where(t => !Regex.IsMatch(t.Name, "^I[A-Z]")).
                GroupBy(g => g.GUID).
                ToDictionary(t => t.Key, t => t.First());

            // GetIUnknownForObject adds a reference, so every exit path below calls Release on it.
            // A successful QueryInterface adds another reference, which is released at once. The
            // first IID in the dictionary's enumeration order that the object supports decides the
            // type.
            var iUnknown = Marshal.GetIUnknownForObject(instance);
            foreach (var kvp in guidToType)
            {
                var iid = kvp.Key;
                Marshal.QueryInterface(iUnknown, ref iid, out var x);
                if (x != IntPtr.Zero)
                {
                    Marshal.Release(x);
                    Marshal.Release(iUnknown);
                    return kvp.Value;
                }
            }
            Marshal.Release(iUnknown);

            // With no IID matched, the declared type is used, for example IEnumerator when the
            // wrapped value came from a method declared to return it; when only object is known,
            // wrapping fails with NotSupportedException.
            if (declaredType == typeof(object))
                throw new NotSupportedException("Cannot find COM type for this object!");

            return declaredType;
        }

        /// <summary>
        /// For types that raise events, returns the matching _Event interface whose events and add_
        /// and remove_ methods the constructor reflects over. For any other type it returns the
        /// impersonated type, which normally yields empty event maps.
        /// </summary>
        private static Type GetEventsType(object instance, Type impersonatedType)
        {
            if (instance is Microsoft.Office.Interop.Excel.Application)
                return typeof(Microsoft.Office.Interop.Excel.AppEvents_Event);

            if (instance is Microsoft.Office.Interop.Excel.Workbook)
                return typeof(Microsoft.Office.Interop.Excel.WorkbookEvents_Event);

            if (instance is Microsoft.Office.Interop.Excel.Worksheet)
                return typeof(Microsoft.Office.Interop.Excel.DocEvents_Event);

            if (instance is Microsoft.Office.Interop.Excel.Chart)
                return typeof(Microsoft.Office.Interop.Excel.ChartEvents_Event);

            if (instance is Microsoft.Office.Interop.Excel.OLEObject)
                return typeof(Microsoft.Office.Interop.Excel.OLEObjectEvents_Event);

            if (instance is Microsoft.Office.Interop.Excel.QueryTable)
                return typeof(Microsoft.Office.Interop.Excel.RefreshEvents_Event);

            if (instance is Microsoft.Vbe.Interop.Forms.CommandButton)
                return typeof(Microsoft.Vbe.Interop.Forms.CommandButtonEvents_Event);

            return impersonatedType;
        }

        /// <summary>
        /// The proxy cannot be marshalled to another application domain.
        /// </summary>
        public override System.Runtime.Remoting.ObjRef CreateObjRef(Type requestedType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs every member call made on the transparent proxy and returns the result, and any
        /// by-ref values, in a ReturnMessage.
        /// </summary>
        public override System.Runtime.Remoting.Messaging.IMessage Invoke(
            System.Runtime.Remoting.Messaging.IMessage message)
        {
            try
            {
                var tid = System.Threading.Thread.CurrentThread.ManagedThreadId;
                var mc = new System.Runtime.Remoting.Messaging.MethodCallMessageWrapper(
                            (System.Runtime.Remoting.Messaging.IMethodCallMessage)message);

                var method = mc.MethodBase as System.Reflection.MethodInfo;
                object retVal = null;
                if (ShuttingDown)
                {
                    if (method.ReturnType != typeof(void))
                        throw new Exception("Shutting down");
                }
                else
                {
                    if (mc.ArgCount > 0)
                    {
                        // Mark which arguments are by ref.
                        var modifiers = new System.Reflection.ParameterModifier(mc.ArgCount);
                        var modifierArray = new[] { modifiers };
                        var i = 0;
                        foreach (var p in method.GetParameters())
                            modifiers[i++] = p.ParameterType.IsByRef;
                    }

                    // Process events first.
                    var isEvent = CheckForEventAddRemoveMethod(method);
                    // An event accessor takes exactly one argument, the handler, so Single
                    // retrieves it.
                    if (isEvent.IsEventMethod)
                    {
                        var handlerDelegate = (Delegate)mc.Args.Single();
                        // One lock covers both branches and guards both static tables, because
                        // GetNotifier reads and writes notifiers inside it.
                        lock (subscriptions)
                        if (isEvent.IsSubscription)
                        {
                            // The object locator turns the real object into a kind and an id. Two
                            // proxies for the same target therefore share one notifier and one
                            // handler set for each event name.
                            var target = (TargetIdentifier)excelObjectLocator.Wrap(instance);
                            var notifier = GetNotifier(
                                target.Kind, target.Id, isEvent.EventInfo.Name);

                            if (subscriptions.TryGetValue(notifier, out var delegates))
                                delegates.Add(handlerDelegate);
                            else
                                subscriptions.Add(notifier, new HashSet<Delegate> { handlerDelegate });
                        }
                        else
                        {
                            // Remove this handler in every subscription in which it appears.
                            subscriptions.
                                Where(s => s.Value.Contains(handlerDelegate)).
                                ToArray().
                                ForEach(kvp =>
                                {
                                    kvp.Value.Remove(handlerDelegate);
                                    if (!kvp.Value.Any())
                                    {
                                        var notifier = kvp.Key;
                                        notifier.Occurred -= NotifierOccurred;
                                        notifiers.Where(n => n.Value == notifier).ToArray().
                                            ForEach(n => notifiers.Remove(n.Key));

                                        subscriptions.Remove(notifier);
                                    }
                                });
                        }
                    }
                    else
                    {
                        // Arguments that are proxies made by Wrap are swapped for their real
                        // objects, because COM cannot accept a remoting proxy; other arguments,
                        // null included, pass through unchanged.
                        var args = mc.Args.Select(arg =>
                        {
                            if (arg == null)
                                return arg;

                            // If the argument is itself an RCW proxy then convert it
                            // back to its real form.
                            if (tproxyToOriginalMap.TryGetValue(arg, out var original))
                                arg = original;
                            return arg;
                        }).ToArray();
                        // Calls the member on the real object, then wraps the result using the
                        // member's declared return type as the fallback type.
                        retVal = method.Invoke(instance, args);
                        retVal = Wrap(retVal, excelEventsDispatcher, 
                            excelObjectLocator, method.ReturnType, syncRunner);

                        // By-ref arguments may have been set by the call, so each one is wrapped
                        // again before it goes back to the caller through mc.Args.
                        var i = 0;
                        foreach (var p in method.GetParameters())
                        {
                            if (p.ParameterType.IsByRef)
                                args[i] = Wrap(args[i], excelEventsDispatcher,
                                    excelObjectLocator, p.ParameterType, syncRunner);
                            i++;
                        }
                        mc.Args = args;
                    }
                }
                return new System.Runtime.Remoting.Messaging.ReturnMessage(retVal, 
                    mc.Args, mc.ArgCount, mc.LogicalCallContext, mc);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the cached notifier for the kind, id and event name, or builds the chain once.
        /// The chain runs from the dispatcher's notifier through EventNotifierMbroWrapper, then the
        /// sync-runner wrapper, then the translator that unwraps objects, and last the decorator
        /// that re-wraps them as proxies.
        /// </summary>
        private IEventSource GetNotifier(string kind, string id, string name)
        {
            var nid = new EventNotifierId(kind, id, name);
            if (notifiers.TryGetValue(nid, out var eventNotifier))
                return eventNotifier;

            eventNotifier = excelEventsDispatcher.GetNotifier(kind, id, name);
            eventNotifier = new EventNotifierMbroWrapper(eventNotifier);
            eventNotifier = new SyncEventNotifierWrapper(eventNotifier, syncRunner);
            eventNotifier = new EventNotifierTheirRcwToOurTranslatorDecorator(eventNotifier, excelObjectLocator);
            eventNotifier = new EventNotifierSyndicatedProxyWrappedArgsDecorator(eventNotifier, 
                excelObjectLocator, excelEventsDispatcher, syncRunner);
            // Only the outermost link is subscribed and cached, which is why NotifierOccurred can
            // look up its sender in subscriptions.
            eventNotifier.Occurred += NotifierOccurred;

            return notifiers[nid] = eventNotifier;
        }

        /// <summary>
        /// Copies the handlers while holding the lock and calls them after releasing it, so a
        /// handler can subscribe or unsubscribe without changing the set while it is being
        /// enumerated.
        /// </summary>
        private void NotifierOccurred(object sender, EventOccurredEventArgs e)
        {
            var notifier = (IEventSource)sender;
            Delegate[] handlers;
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(notifier, out var delegates))
                    return;
                handlers = delegates.ToArray();
            }
            foreach (var handlerDelegate in handlers)
                handlerDelegate.DynamicInvoke(e.Parameters);
        }

        /// <summary>
        /// Looks the MethodBase of the call up in the accessor maps built by the constructor; a
        /// method found in neither map is an ordinary member call.
        /// </summary>
        private EventSubscriptionCheckResult CheckForEventAddRemoveMethod(System.Reflection.MethodBase mi)
        {
            if(subscribeMethods.TryGetValue(mi,out var ei))
                return new EventSubscriptionCheckResult(ei, true);
            if (unSubscribeMethods.TryGetValue(mi, out ei))
                return new EventSubscriptionCheckResult(ei, false);

            return EventSubscriptionCheckResult.NotAnEvent;
        }

        /// <summary>
        /// Default struct equality compares the three strings, so the same kind, id and event name
        /// always find the same entry in notifiers.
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
        private class EventSubscriptionCheckResult
        {
            public EventSubscriptionCheckResult(System.Reflection.EventInfo eventInfo, bool isSubscription)
                : this(true, eventInfo, isSubscription) { }

            private EventSubscriptionCheckResult(bool isEventMethod, System.Reflection.EventInfo eventInfo, bool isSubscription)
            {
                IsEventMethod = isEventMethod;
                IsSubscription = isSubscription;
                EventInfo = eventInfo;
            }

            public bool IsEventMethod { get; }
            public bool IsSubscription { get; }
            public System.Reflection.EventInfo EventInfo { get; }

            /// <summary>
            /// One shared instance for every call that is not an event accessor.
            /// </summary>
            public static EventSubscriptionCheckResult NotAnEvent { get; }
                = new EventSubscriptionCheckResult(false, null, false);
        }
    }

    /// <summary>
    /// Turns the source and each parameter of an event into the object locator's form with Unwrap,
    /// then raises the event again with this decorator as the sender.
    /// </summary>
    internal sealed class EventNotifierTheirRcwToOurTranslatorDecorator : IEventSource, IDisposable
    {
        private readonly IEventSource notifier;
        private readonly ExcelObjectLocator objectLocator;

        public event EventHandler<EventOccurredEventArgs> Occurred;

        public EventNotifierTheirRcwToOurTranslatorDecorator(IEventSource notifier, ExcelObjectLocator objectLocator) {
            notifier.Occurred += this.NotifierOccurred;
            this.notifier = notifier;
            this.objectLocator = objectLocator;
        }

        public void NotifierOccurred(object sender, EventOccurredEventArgs e)
        {
            Occurred?.Invoke(this,
                new EventOccurredEventArgs(
                    objectLocator.Unwrap(e.Source),
                    e.Parameters.Select(x => objectLocator.Unwrap(x)).ToArray()
                )
            );
        }

        /// <summary>
        /// Only detaches from the inner notifier; it does not dispose it.
        /// </summary>
        public void Dispose()
        {
            notifier.Occurred -= this.NotifierOccurred;
        }
    }
}
#pragma warning restore CS1591
