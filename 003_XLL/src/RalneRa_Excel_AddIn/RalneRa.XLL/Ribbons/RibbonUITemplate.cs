/*
 * Rewrites a ribbon UI XML definition so that its callbacks point at mapped handlers, and keeps
 * one binding record per control id. The constructor stores its collaborators and then parses the
 * XML at once, so ProcessedUiXml and Bindings are ready when construction returns. For each
 * element with an id, attributes named in the rewriting map are replaced by their mapped handler
 * names. Tabs without getVisible get the mapped getVisible handler, and a static image attribute
 * becomes a getImage callback. The root onLoad handler is saved in OriginalLoadHandler before it
 * is overwritten. UpdateAsync then awaits each binding's update in turn.
 */
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.XLL.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RalneRa.XLL.Ribbons
{
    internal class RibbonUITemplate
    {
        /// <summary>
        /// The accessor to the ribbon's UI definition available on the side thread.
        /// </summary>
        private readonly RibbonProxy ribbonProxy;

        /// <summary>
        /// The proxy action runner on the side thread.
        /// </summary>
        private readonly ISyncRunner proxySyncRunner;

        /// <summary>
        /// Handles mapping the side thread events to XLL thread events.
        /// </summary>
        private readonly MarshaledEventHandlerAdapter eventHandlerAdapter;

        /// <summary>
        /// Updates the control after the underlying bindings have changed.
        /// </summary>
        private readonly Action<string> updateControl;

        /// <summary>
        /// The handler that should be called by the ribbon when loaded.
        /// </summary>
        private readonly string loadHandler;

        /// <summary>
        /// The handler to assign to getImage to resolve the images.
        /// </summary>        
        private readonly string resolveImageResourceHandler;

        /// <summary>
        /// Handler rewriting mapping to be applied.
        /// </summary>
        private readonly Dictionary<string, string> handlerRewritingMap;
        private readonly BackgroundLogManager runtimeLogManager;

        public IEnumerable<RibbonControlBindingInfo> Bindings => bindings.Values;

        public string OriginalLoadHandler { get; private set; } = null;

        /// <summary>
        /// The dictionary of bindings, keyed by control id.
        /// </summary>
        private readonly Dictionary<string, RibbonControlBindingInfo> bindings
            = new Dictionary<string, RibbonControlBindingInfo>();

        public RibbonUITemplate(
            RibbonProxy proxy,
            ISyncRunner proxySyncRunner,
            MarshaledEventHandlerAdapter eventHandlerAdapter,
            Action<string> updateControl,
            string uiXml,
            string loadHandler,
            string resolveImageResourceHandler,
            Dictionary<string, string> handlerRewritingMap,
            BackgroundLogManager runtimeLogManager)
        {
            this.ribbonProxy = proxy;
            this.proxySyncRunner = proxySyncRunner;
            this.updateControl = updateControl;
            this.OriginalUiXml = uiXml;
            this.loadHandler = loadHandler;
            this.resolveImageResourceHandler = resolveImageResourceHandler;
            this.handlerRewritingMap = handlerRewritingMap;
            this.runtimeLogManager = runtimeLogManager;
            this.eventHandlerAdapter = eventHandlerAdapter;
            // Must stay last, because Process reads the load handler, the rewriting map and every
            // collaborator passed to each binding.
            this.Process(uiXml);
        }

        public async Task UpdateAsync()
        {
            // Bindings are updated one at a time in dictionary order, and an exception from one
            // update stops the remaining ones.
            foreach (var binding in bindings.Values)
                await binding.UpdateAsync();
        }

        private void Process(string uiXml)
        {
            var xdoc = XDocument.Parse(uiXml);

            // This is null when the root has no onLoad, but the root is set to loadHandler either
            // way.
            this.OriginalLoadHandler = xdoc.Root.Attribute("onLoad")?.Value;
            xdoc.Root.SetAttributeValue("onLoad", loadHandler);

            foreach (var control in xdoc.Descendants())
            {
                var id = control.Attribute("id");

                // Elements without an id get no binding and keep all their attributes unchanged.
                if (id == null)
                    continue;

                var imageAttr = control.Attribute("image");
                // Read before any rewriting, so this reflects only whether the XML itself declared
                // getVisible.
                var visibleAttr = control.Attribute("getVisible");

                var isTab = control.Name.LocalName.ToString() == "tab";
                var propertyBindings = new List<RibbonPropertyBindingInfo>();

                foreach (var pair in this.handlerRewritingMap)
                {
                    var attr = control.Attribute(pair.Key);

                    if (attr != null)
                    {
                        var originalName = attr.Value;
                        var mappedName = pair.Value;

                        propertyBindings.Add(new RibbonPropertyBindingInfo(attr.Name.LocalName, originalName, mappedName));
                        // Only attributes that are present are rewritten. For example, with a map
                        // entry getLabel→A, the attribute getLabel="X" becomes getLabel="A" and a
                        // binding (getLabel, X, A) is recorded.
                        control.SetAttributeValue(attr.Name, mappedName);
                    }
                }

                if (isTab && visibleAttr == null)
                    control.SetAttributeValue("getVisible", this.handlerRewritingMap["getVisible"]);

                // A duplicate id replaces the earlier binding. The original image value is
                // captured here before the attribute is removed below.
                bindings[id.Value] = new RibbonControlBindingInfo(ribbonProxy, proxySyncRunner, eventHandlerAdapter,
                    updateControl, id.Value, imageAttr?.Value, isTab, propertyBindings, runtimeLogManager);

                // deal with images
                if (imageAttr != null)
                {
                    // Setting null removes the attribute, so getImage becomes the element's only
                    // image source.
                    control.SetAttributeValue("image", null);
                    control.SetAttributeValue("getImage", resolveImageResourceHandler);
                }
            }

            // Serialized only after all rewrites. XDocument.ToString leaves out any XML
            // declaration.
            this.ProcessedUiXml = xdoc.ToString();
        }

        public string OriginalUiXml { get; }

        public string ProcessedUiXml { get; private set; }

        /// <summary>
        /// Throws KeyNotFoundException for an id that had no element in the parsed XML.
        /// </summary>
        public RibbonControlBindingInfo GetBindingInfo(string controlId) => bindings[controlId];
    }
}
