// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// ribbons. Excel reads a ribbon's customUI XML, calls its onLoad with the IRibbonUI, asks its get* callbacks for every
// control (again when invalidated) and calls onAction/onChange when a control is used; RibbonUI does this by the callback
// names in the XML, keeping the last answers (Get) and taking clicks (Click).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ExcelDna.Integration.CustomUI
{
    public class ExcelRibbon : ExcelComAddIn
    {
        public virtual string GetCustomUI(string RibbonID)
        {
            return null;
        }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
        void ActivateTab(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class RibbonUI : IRibbonUI
    {
        private readonly ExcelRibbon ribbon;
        private readonly Dictionary<string, XElement> controls = new Dictionary<string, XElement>();
        private readonly Dictionary<string, Dictionary<string, object>> values = new Dictionary<string, Dictionary<string, object>>();
        private readonly XElement root;

        internal RibbonUI(ExcelRibbon ribbon, string customUI)
        {
            this.ribbon = ribbon;
            if (!string.IsNullOrEmpty(customUI))
            {
                root = XElement.Parse(customUI);
                foreach (var element in root.Descendants().Where(e => e.Attribute("id") != null))
                {
                    controls[element.Attribute("id").Value] = element;
                }
            }
        }

        internal void Load()
        {
            var onLoad = root?.Attribute("onLoad")?.Value;
            if (onLoad != null)
            {
                CallFromExcel(onLoad, this);
            }
            Invalidate();
        }

        public object Get(string controlId, string callback)
        {
            return values.TryGetValue(controlId, out var answers) && answers.TryGetValue(callback, out var value) ? value : null;
        }

        public void Click(string controlId, params object[] arguments)
        {
            var element = controls[controlId];
            var handler = element.Attribute("onAction")?.Value ?? element.Attribute("onChange")?.Value
                ?? throw new InvalidOperationException($"Control '{controlId}' has no onAction or onChange callback.");
            Call(handler, new[] { (object)new RibbonControl(controlId) }.Concat(arguments).ToArray());
        }

        public void Invalidate()
        {
            foreach (var id in controls.Keys)
            {
                InvalidateControl(id);
            }
        }

        public void InvalidateControl(string ControlID)
        {
            if (!controls.TryGetValue(ControlID, out var element))
            {
                return;
            }
            var control = new RibbonControl(ControlID);
            var answers = new Dictionary<string, object>();
            var callbacks = element.Attributes().Where(a => a.Name.LocalName.StartsWith("get")).ToArray();
            foreach (var attribute in callbacks.Where(a => !IsItemCallback(a)))
            {
                answers[attribute.Name.LocalName] = CallFromExcel(attribute.Value, control);
            }
            var itemCount = answers.TryGetValue("getItemCount", out var count) && count is int n ? n : 0;
            foreach (var attribute in callbacks.Where(IsItemCallback))
            {
                answers[attribute.Name.LocalName] = Enumerable.Range(0, itemCount).Select(i => CallFromExcel(attribute.Value, control, i)).ToArray();
            }
            values[ControlID] = answers;
        }

        public void ActivateTab(string ControlID)
        {
        }

        private static bool IsItemCallback(XAttribute attribute)
        {
            return attribute.Name.LocalName.StartsWith("getItem") && attribute.Name.LocalName != "getItemCount";
        }

        private object CallFromExcel(string callback, params object[] arguments)
        {
            try
            {
                return Call(callback, arguments);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine($"Ribbon callback '{callback}' failed: {e}");
                return null;
            }
        }

        private object Call(string callback, params object[] arguments)
        {
            var method = ribbon.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == callback && m.GetParameters().Length >= arguments.Length)
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault()
                ?? throw new MissingMethodException(ribbon.GetType().FullName, callback);
            var parameters = method.GetParameters();
            var args = parameters.Select((p, i) => i < arguments.Length ? arguments[i] : p.HasDefaultValue ? p.DefaultValue : Type.Missing).ToArray();
            try
            {
                return method.Invoke(ribbon, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id)
            {
                Id = id;
            }

            public string Id { get; }
        }
    }
}
