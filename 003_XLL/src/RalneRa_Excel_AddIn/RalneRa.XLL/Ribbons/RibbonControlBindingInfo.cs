/*
 * Holds one ribbon control's callback bindings and a cache of their results, so ribbon getters
 * read stored values instead of calling the proxy while the ribbon waits. UpdateAsync evaluates
 * each getter through the sync runner and stores each result under a key built from the mapped
 * handler name and its arguments. List getters named getItem* are evaluated once per item, up to
 * the evaluated getItemCount. Actions are queued on the runner rather than run inline.
 * Property-change and control-update events from the event adapter re-evaluate the affected
 * getters and then call updateControl so the ribbon re-queries the control.
 */
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using RalneRa.XLL.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace RalneRa.XLL.Ribbons
{
    internal class RibbonControlBindingInfo
    {
        private IRalneRaLogger logger;

        private readonly List<RibbonPropertyBindingInfo> propertyBindingInfos;
        /// <summary>
        /// Groups the bindings by the user's handler name, so a PropertyChanged event naming that
        /// handler refreshes every attribute bound to it.
        /// </summary>
        private readonly Dictionary<string, IReadOnlyList<RibbonPropertyBindingInfo>> ribbonPropertyToBindingMap;
        private readonly RibbonProxy ribbonProxy;
        private readonly ISyncRunner proxySyncRunner;
        private readonly MarshaledEventHandlerAdapter eventHandlerAdapter;
        private readonly Action<string> updateControl;
        /// <summary>
        /// Maps this adapter's method name, such as "Click", to the user's handler name.
        /// </summary>
        private readonly Dictionary<string, string> handlersMap;

        public RibbonControlBindingInfo(RibbonProxy ribbonProxy, 
            ISyncRunner proxySyncRunner, MarshaledEventHandlerAdapter eventHandlerAdapter, Action<string> updateControl, 
            string controlId, string imageResourceName, bool isTab, List<RibbonPropertyBindingInfo> propertyBindingInfos, BackgroundLogManager runtimeLogManager)
        {
            this.logger = runtimeLogManager.GetLogger(nameof(RibbonControlBindingInfo));

            ControlId = controlId;
            ImageResourceName = imageResourceName;
            IsTab = isTab;
            // ToDictionary throws on a duplicate mapped handler, so each mapped name can appear at
            // most once per control.
            handlersMap = propertyBindingInfos.ToDictionary(x => x.MappedHandler, x => x.OriginalHandler);    
            this.propertyBindingInfos = propertyBindingInfos;
            this.ribbonPropertyToBindingMap = propertyBindingInfos
                .GroupBy(b => b.OriginalHandler)
                .ToDictionary(g => g.Key, g => g.AsReadonly());
            this.ribbonProxy = ribbonProxy;
            this.proxySyncRunner = proxySyncRunner;
            this.eventHandlerAdapter = eventHandlerAdapter;
            this.updateControl = updateControl;
        }

        public async void RibbonProxy_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names that match no handler of this control are ignored. If the refresh
            // fails, the control is not invalidated.
            if (ribbonPropertyToBindingMap.TryGetValue(e.PropertyName, out var bindings))
            {
                try
                {
                    await UpdateAsync(bindings);
                }
                catch (Exception ex)
                {
                    logger.Error($"Failed to update ribbon on property '{e.PropertyName}' changed", ex);
                    return;
                }

                updateControl(ControlId);
            }
        }

        private IEnumerable<RibbonPropertyBindingInfo> GetPropertyBindings()
        {
            // Keeps only getter attributes, where "get" is followed by an uppercase letter. For
            // example, "getEnabled" matches but "onAction" does not.
            return propertyBindingInfos
                .Where(b => Regex.IsMatch(b.AttributeName, "^get[A-Z]"));
        }

        public Task UpdateAsync()
        {
            return UpdateAsync(GetPropertyBindings());
        }

        public async Task UpdateAsync(IEnumerable<RibbonPropertyBindingInfo> propertyBindings)
        {
            try
            {
                // Handlers are detached while values are evaluated, and the finally block
                // reattaches them. The constructor subscribes nothing, so events reach this
                // binding only after its first UpdateAsync. Removing a handler that was never
                // added does nothing.
                eventHandlerAdapter.PropertyChanged -= RibbonProxy_PropertyChanged;
                eventHandlerAdapter.ControlUpdateRequired -= RibbonProxy_ControlChangeRequired;

                // Refreshing any getItem* attribute also re-evaluates getItemCount, so the item
                // loop uses a current count. Union prevents it from being added twice.
                if (propertyBindings.Any(pb => pb.AttributeName.StartsWith("getItem")))
                    propertyBindings = propertyBindings.Union(propertyBindingInfos.Where(pb => pb.AttributeName == "getItemCount"));

                int? itemCount = default;
                // The count is evaluated first and cached with the control id as its only
                // argument. It is then removed from the list so the loop does not evaluate it
                // again.
                await propertyBindings.SingleOptional(pb => pb.AttributeName == "getItemCount")
                    .DoAsync(async (item) =>
                    {
                        var evaluationResult = itemCount = await proxySyncRunner.EvalAsync(() => ribbonProxy.Evaluate<int>(item.OriginalHandler, ControlId));
                        values[ComputeArgumentsHash(item.MappedHandler, ControlId)] = itemCount;

                        propertyBindings = propertyBindings.Except(new[] { item });
                    });

                foreach (var pb in propertyBindings)
                {
                    if (pb.AttributeName.StartsWith("getItem"))
                    {
                        // Without a count there is no range to iterate, so the attribute is
                        // skipped and the skip is logged.
                        if (!itemCount.HasValue)
                        {
                            logger.Error($"Attribute '{pb.AttributeName}' cannot be set without also setting the 'getItemCount' attribute.");
                            continue;
                        }

                        // For a count of 3, the handler runs with (id, 0), (id, 1) and (id, 2),
                        // and each result gets its own key.
                        for (var i = 0; i < itemCount.Value; i++)
                        {
                            var arguments = new object[] { ControlId, i };
                            var evaluationResult = await proxySyncRunner.EvalAsync(() => ribbonProxy.Evaluate<object>(pb.OriginalHandler, arguments));
                            values[ComputeArgumentsHash(pb.MappedHandler, arguments)] = evaluationResult;
                        }
                    }
                    else
                    {
                        // Non-item getters receive only the control id, which matches what
                        // RibbonAdapter passes for them.
                        var arguments = new object[] { ControlId };
                        var evaluationResult = await proxySyncRunner.EvalAsync(() => ribbonProxy.Evaluate<object>(pb.OriginalHandler, arguments));
                        values[ComputeArgumentsHash(pb.MappedHandler, arguments)] = evaluationResult;
                    }
                }
            }
            finally
            {
                eventHandlerAdapter.PropertyChanged += RibbonProxy_PropertyChanged;
                eventHandlerAdapter.ControlUpdateRequired += RibbonProxy_ControlChangeRequired;
            }
        }

        /// <summary>
        /// A control-update request re-evaluates every getter of this control before invalidating
        /// it.
        /// </summary>
        private async void RibbonProxy_ControlChangeRequired(object sender, RibbonControlChangeRequiredArgs e)
        {
            try
            {
                await UpdateAsync();
                updateControl(ControlId);
            }
            catch (Exception ex)
            {                
                logger.Error($"Failed to update ribbon control '{ControlId}'", ex);
            }
        }

        public string ControlId { get; }

        public string ImageResourceName { get; }

        public bool IsTab { get; }

        /// <summary>
        /// Returns null when the control declared no such callback; GetVisible relies on this.
        /// </summary>
        public string GetOriginalHandler(string mappedHandler)
        {
            if (handlersMap.TryGetValue(mappedHandler, out var value))
                return value;            

            return null;
        }

        public void Invoke(string mappedHandler, object[] parameters)
        {
            // An unmapped name is logged and nothing is queued.
            if (!handlersMap.TryGetValue(mappedHandler, out var origin))
            {
                logger.Error($"Could not find handler mapped to '{mappedHandler}'!");
                return;
            }

            // The handler is queued, so this call returns before it runs. A failure inside the
            // handler is logged from within the queued action.
            proxySyncRunner.Enqueue(() =>
            {
                try
                {
                    ribbonProxy.Invoke(origin, parameters);
                }
                catch (Exception ex)
                {
                    logger.Error($"Error while invoking ribbon event handler {origin} on control {ControlId}!", ex);
                }
            });
        }

        /// <summary>
        /// Written by UpdateAsync and read by Get, with keys from ComputeArgumentsHash.
        /// </summary>
        private Dictionary<string, object> values = new Dictionary<string, object>();

        internal T Get<T>(string mappedProperty, object[] parameters)
        {
            string argumentsHash = ComputeArgumentsHash(mappedProperty, parameters);
            // Throws if the value has not been evaluated yet or has a different type.
            // RibbonAdapter.Evaluate catches this and returns default(T).
            return (T)values[argumentsHash];
        }

        private string ComputeArgumentsHash(string ribbonProperty, params object[] parameters)
        {
            // Parameters are joined with ¤ using their string forms. For example, ("GetItemLabel",
            // ["cb1", 2]) becomes "GetItemLabel(cb1¤2)", so readers and writers must pass the same
            // argument values in the same order.
            return $"{ribbonProperty}({string.Join("¤", parameters)})";
        }
    }
}
