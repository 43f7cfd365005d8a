/*
 * Routes Excel-DNA ribbon callbacks to per-control bindings held by a RibbonUITemplate. Initialize
 * must run before Excel asks for the UI. It builds the template from the proxy's UI XML, passing a
 * map from ribbon callback attributes to this class's method names, and subscribes to scope and
 * tab-activation events. GetCustomUI then returns the processed XML, and OnLoad stores the
 * IRibbonUI used for every later invalidation. Each getter reads a value already cached in the
 * control's binding, and each action queues the user's handler. Callback failures are mostly
 * logged and turned into defaults instead of being thrown back to Excel.
 */
using ExcelDna.Integration.CustomUI;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using RalneRa.XLL.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace RalneRa.XLL.Ribbons
{
    /// <summary>
    /// This class serves as an adapter binding RalneRa's ribbon events with ExcelDNA's methods.
    /// </summary>
    [ComVisible(true)]
    public class RibbonAdapter : ExcelRibbon, IDisposable
    {
        /// <summary>
        /// The logger of this class
        /// </summary>
        private IRalneRaLogger logger;

        /// <summary>
        /// Indicates whether the ribbon was closed
        /// </summary>
        private bool closed = false;

        /// <summary>
        /// Represents the ribbon proxy serving the requests from the ribbon
        /// </summary>
        private RibbonProxy proxy;

        /// <summary>
        /// The ribbon template rewritten from the template coming from the side
        /// </summary>
        private RibbonUITemplate template;

        /// <summary>
        /// Handles mapping the side thread events to XLL thread events
        /// </summary>
        private MarshaledEventHandlerAdapter eventHandlerAdapter;

        /// <summary>
        /// A reference to the scope checker service.
        /// </summary>
        private IBoundaryChecker boundaryChecker;

        /// <summary>
        /// A reference to the <see cref="ApplicationProxy" />.
        /// </summary>
        private ApplicationProxy appProxy;

        /// <summary>
        /// A reference to the ribbon instance
        /// </summary>
        private IRibbonUI ribbonUI;

        /// <summary>
        /// The manager of background logging for XLL and the runtime.
        /// </summary>
        private BackgroundLogManager runtimeLogManager;

        /// <summary>
        /// Requires OnLoad to have stored ribbonUI. The proxy and event adapter are disposed only
        /// after the invalidation has been requested.
        /// </summary>
        public void Close()
        {
            // Set before Invalidate so that, when Excel re-queries the controls, GetVisible
            // returns false for every one of them.
            closed = true;

            ribbonUI.Invalidate();
            ((MBRO)proxy).Dispose();            
            eventHandlerAdapter.Dispose();
        }

        /// <summary>
        /// Only derived types can construct an instance; all configuration happens in Initialize.
        /// </summary>
        protected RibbonAdapter()
        {
        }

        /// <summary>
        /// The logger is obtained before any other step that could log. The binding template is
        /// created last because it needs the event adapter and the callback-name map.
        /// </summary>
        internal void Initialize(string name, RibbonProxy proxy,
                                 ISyncRunner proxyActionsRunner, IBoundaryChecker boundaryChecker,
                                 ApplicationProxy appProxy, BackgroundLogManager runtimeLogManager)
        {
            FriendlyName = name;
            this.proxy = proxy;
            logger = runtimeLogManager.GetLogger(nameof(RibbonAdapter));
            this.boundaryChecker = boundaryChecker;
            this.appProxy = appProxy;
            this.runtimeLogManager = runtimeLogManager;

            eventHandlerAdapter = new MarshaledEventHandlerAdapter(proxy);
            eventHandlerAdapter.ActivateTabRequested += EventHandlerAdapter_ActivateTabRequested;
            boundaryChecker.IsInScopeChanged += BoundaryChecker_IsInScopeChanged;

            // Keys are ribbon XML callback attributes and values are the methods of this class
            // that receive them. For example, onAction maps to Click, and Click passes "Click" as
            // the mapped handler name, so binding lookups are keyed by these method names.
            var additionalHandlersToRewrite = new Dictionary<string, string>
            {
                { "onLoad", "OnLoad" },
                { "getLabel", "GetLabel" },
                { "getScreentip", "GetScreenTip" },
                { "getSupertip", "GetSuperTip" },
                { "getEnabled", "GetEnabled" },
                { "getVisible", "GetVisible" },
                { "getImage", "GetImage" },
                { "getText", "GetText" },
                { "getPressed", "GetPressed" },
                { "onAction", "Click" },
                { "onChange", "Change" },
                { "getItemCount", "GetItemCount" },
                { "getItemID", "GetItemID" },
                { "getItemImage", "GetItemImage" },
                { "getItemLabel", "GetItemLabel" },
                { "getItemScreentip", "GetItemScreenTip" },
                { "getItemSupertip", "GetItemSuperTip" }
            };

            // The InvalidateControl lambda reads the ribbonUI field at call time, so it works only
            // once OnLoad has stored the ribbon. The proxy's UI XML is fetched once, here.
            template = new RibbonUITemplate(
                proxy,
                proxyActionsRunner,
                eventHandlerAdapter,
                ctrl => ribbonUI.InvalidateControl(ctrl),
                proxy.GetUI(),
                nameof(OnLoad),
                nameof(GetImageStatic),
                additionalHandlersToRewrite,
                runtimeLogManager
            );
        }

        /// <summary>
        /// Throws if called before Initialize, because template is still null.
        /// </summary>
        public Task UpdateAsync()
        {
            return template.UpdateAsync();
        }

        public override string GetCustomUI(string RibbonID)
        {
            // A missing template yields an empty string, so Excel gets no custom UI.
            if (template == null)
                return String.Empty;

            try
            {
                // A failure while producing the processed XML is logged, and null is returned
                // instead of an exception.
                return template.ProcessedUiXml;
            }
            catch (Exception ex)
            {
                logger.Error("Error fetching the ribbon UI", ex);
                return null;
            }
        }

        /// <summary>
        /// Only tabs are invalidated, because GetVisible ties only tab visibility to IsInScope.
        /// Excel then calls GetVisible again for each tab.
        /// </summary>
        private void BoundaryChecker_IsInScopeChanged(object sender, EventArgs e)
        {
            template.Bindings
                .Where(b => b.IsTab)
                .ForEach(b => ribbonUI.InvalidateControl(b.ControlId));
        }

        private void EventHandlerAdapter_ActivateTabRequested(object sender, ActivateTabRequestArgs e)
        {
            // Null-conditional, so a request arriving before OnLoad is dropped.
            ribbonUI?.ActivateTab(e.TabControlId);
        }

        public void OnLoad(IRibbonUI ribbonUI)
        {
            // Stored before the user's onLoad handler runs, so invalidations triggered from that
            // handler already have a ribbon to act on.
            this.ribbonUI = ribbonUI;

            try
            {
                // The user's handler is dispatched only when the template reports that one was
                // declared.
                if (template?.OriginalLoadHandler != null)
                    Invoke(nameof(OnLoad), String.Empty);
            }
            catch (Exception ex)
            {               
                logger.Error($"Error ocurred while running the ribbon's 'onLoad' handler", ex);
            }
        }

        /// <summary>
        /// Like the other getters, this reads a result cached by the binding's UpdateAsync; the
        /// proxy is not called during the ribbon callback.
        /// </summary>
        public string GetLabel(IRibbonControl control)
        {
            return Evaluate<string>(nameof(GetLabel), control.Id);
        }

        public bool GetPressed(IRibbonControl control)
        {
            return Evaluate<bool>(nameof(GetPressed), control.Id);
        }

        public bool GetEnabled(IRibbonControl control)
        {
            return Evaluate<bool>(nameof(GetEnabled), control.Id);
        }

        /// <summary>
        /// The result is visible only if three conditions hold: the ribbon is not closed, the
        /// control is not a tab or is in scope, and the user's getVisible (if declared) returns
        /// true. For example, an in-scope tab whose handler returns false is hidden. Any failure
        /// hides the control.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            try
            {
                var visible = true;
                var wasSpecifiedByUser = true;

                var bindingInfo = template.GetBindingInfo(control.Id);

                if (bindingInfo.IsTab)
                    visible = boundaryChecker.IsInScope;

                // Without a declared getVisible, this condition stays true. A missing cached value
                // makes Evaluate return false.
                if (bindingInfo.GetOriginalHandler(nameof(GetVisible)) != null)
                    wasSpecifiedByUser = Evaluate<bool>(nameof(GetVisible), control.Id);

                return !closed && visible && wasSpecifiedByUser;
            }
            catch (Exception ex)
            {
                logger.Error($"Error ocurred while evaluating 'getVisible' for control {control.Id}", ex);
                return false;
            }
        }

        /// <summary>
        /// Serves controls with a static image by loading the named resource through the
        /// application proxy. Unlike the other getters, exceptions here are not caught.
        /// </summary>
        public System.Drawing.Bitmap GetImageStatic(IRibbonControl control)
        {
            var bindingInfo = template.GetBindingInfo(control.Id);
            var resourceName = bindingInfo.ImageResourceName;

            var stream = appProxy.GetResourceStream(resourceName);

            return (System.Drawing.Bitmap)System.Drawing.Image.FromStream(stream);
        }

        public System.Drawing.Bitmap GetImage(IRibbonControl control)
        {
            return Evaluate<System.Drawing.Bitmap>(nameof(GetImage), control.Id);
        }

        public string GetText(IRibbonControl control)
        {
            return Evaluate<string>(nameof(GetText), control.Id);
        }

        public string GetScreenTip(IRibbonControl control)
        {
            return Evaluate<string>(nameof(GetScreenTip), control.Id);
        }

        public string GetSuperTip(IRibbonControl control)
        {
            return Evaluate<string>(nameof(GetSuperTip), control.Id);
        }

        /// <summary>
        /// The item index goes after the control id, so each item is cached under its own key.
        /// </summary>
        public string GetItemSuperTip(IRibbonControl control, int itemIndex)
        {
            return Evaluate<string>(nameof(GetItemSuperTip), control.Id, itemIndex);
        }

        public string GetItemScreenTip(IRibbonControl control, int itemIndex)
        {
            return Evaluate<string>(nameof(GetItemScreenTip), control.Id, itemIndex);
        }

        public int GetItemCount(IRibbonControl control)
        {
            return Evaluate<int>(nameof(GetItemCount), control.Id);
        }

        public string GetItemID(IRibbonControl control, int itemIndex)
        {
            return Evaluate<string>(nameof(GetItemID), control.Id, itemIndex);
        }

        public System.Drawing.Bitmap GetItemImage(IRibbonControl control, int itemIndex)
        {
            return Evaluate<System.Drawing.Bitmap>(nameof(GetItemImage), control.Id, itemIndex);
        }

        public string GetItemLabel(IRibbonControl control, int itemIndex)
        {
            return Evaluate<string>(nameof(GetItemLabel), control.Id, itemIndex);
        }

        /// <summary>
        /// Any extra arguments Excel supplies follow the control id. Arguments Excel does not
        /// supply stay null but are still forwarded.
        /// </summary>
        public void Click(IRibbonControl control, object param1 = null, object param2 = null)
        {
            Invoke(nameof(Click), control.Id, param1, param2);
        }

        public void Change(IRibbonControl control, object param1 = null, object param2 = null)
        {
            Invoke(nameof(Change), control.Id, param1, param2);
        }

        /// <summary>
        /// An unknown control, a missing cache entry or a failed cast is logged and yields
        /// default(T): 0 for GetItemCount, false for the bool getters and null for strings and
        /// images.
        /// </summary>
        private T Evaluate<T>(string mappedHandler, string controlId, params object[] additionalParameters)
        {
            try
            {
                return template.GetBindingInfo(controlId).Get<T>(mappedHandler, CreateParamsArr(controlId, additionalParameters));
            }
            catch (Exception ex)
            {                
                logger.Error($"Error ocurred while evaluating '{mappedHandler}' for control {controlId}", ex);
                return default;
            }
        }

        /// <summary>
        /// Handler failures are logged rather than rethrown, and nothing is returned to the ribbon.
        /// </summary>
        public void Invoke(string mappedHandler, string controlId, params object[] additionalParameters)
        {
            try
            {
                template.GetBindingInfo(controlId).Invoke(mappedHandler, CreateParamsArr(controlId, additionalParameters));
            }
            catch (Exception ex)
            {
                logger.Error($"Error ocurred while invoking '{mappedHandler}' for control {controlId}", ex);
            }
        }

        /// <summary>
        /// Places the control id first, for example ("cb1", [2]) becomes ["cb1", 2]. This order
        /// must match the argument arrays UpdateAsync uses when it builds cache keys.
        /// </summary>
        private static object[] CreateParamsArr(string controlId, object[] additionalParameters)
        {
            return (new object[] { controlId })
                .Concat(additionalParameters)
                .ToArray();
        }

        /// <summary>
        /// Releases resources associared with this class.
        /// </summary>
        public void Dispose()
        {
            // Detaches both subscriptions made in Initialize and disposes the event adapter. The
            // proxy is disposed only by Close.
            boundaryChecker.IsInScopeChanged -= BoundaryChecker_IsInScopeChanged;
            eventHandlerAdapter.ActivateTabRequested -= EventHandlerAdapter_ActivateTabRequested;
            eventHandlerAdapter.Dispose();
        }
    }
}
