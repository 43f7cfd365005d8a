/*
 * Puts a remoting transparent proxy in front of Excel and Office COM objects, so that calls made
 * through it run through a chain of interceptors before reaching the real object. Wrap<T> links
 * the given interceptors into that chain and proxies the starting object. Invoke forwards each
 * call to the chain head. It also proxies any COM object or enumerator that comes back, whether as
 * the return value or through a by-ref argument, so objects reached from the start stay
 * intercepted. The interface each proxy presents comes from explicit type checks first, then from
 * querying the object's COM interfaces.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;

namespace RalneRa.Tools.Excel
{
    public class ExcelCallProxy : RealProxy
    {
        /// <summary>
        /// Each interceptor is linked in front of the chain built so far, which ends in a new
        /// CallInterceptor, so the queue's last item runs first: for a queue holding A then B,
        /// B.Next is A and A.Next is the CallInterceptor. Enumerating does not dequeue, so the
        /// queue keeps its items.
        /// </summary>
        public static T Wrap<T>(T instance, Queue<CallInterceptorBase> interceptors)
        {
            var next = (CallInterceptorBase)new CallInterceptor();
            foreach (var interceptor in interceptors)
            {
                interceptor.Next = next;
                next = interceptor;
            }
            return (T)Wrap(instance, typeof(T), next);
        }

        private static object Wrap(object instance, Type impersonatedType, CallInterceptorBase caller)
        {
            // Only COM objects and enumerators are proxied; null and plain values such as strings
            // or numbers pass through unchanged.
            if (instance == null || !instance.GetType().IsCOMObject && !(instance is IEnumerator))
            {
                return instance;
            }

            impersonatedType = GetImpersonatedType(instance, impersonatedType);
            var wrapper = new ExcelCallProxy(instance, impersonatedType, caller);
            // OnWrapped receives the raw object, not the proxy.
            caller.OnWrapped(instance);
            return wrapper.GetTransparentProxy();
        }

        /// <summary>
        /// Head of the interceptor chain, passed on to every proxy created for results of calls
        /// through this one.
        /// </summary>
        private CallInterceptorBase caller;
        /// <summary>
        /// The real object that calls are forwarded to.
        /// </summary>
        private object instance;

        private ExcelCallProxy(object instance, Type impersonatedType, CallInterceptorBase caller) : base(impersonatedType)
        {
            this.instance = instance;
            this.caller = caller;
        }

        public override ObjRef CreateObjRef(Type requestedType)
        {
            // Marshaling the proxy by reference is refused.
            throw new NotSupportedException();
        }

        public override IMessage Invoke(IMessage message)
        {
            var methodCallMessage = new MethodCallMessageWrapper((IMethodCallMessage)message);
            var method = (MethodInfo)methodCallMessage.MethodBase;
            var result = caller.Invoke(method, instance, methodCallMessage.Args);
            // The method's declared return type is the fallback interface when none can be
            // identified for the result.
            result = Wrap(result, method.ReturnType, caller);

            var parameters = method.GetParameters();
            var index = 0;
            // Arguments passed by ref or out are wrapped after the call, so objects handed back
            // through them are intercepted too; index tracks the matching position in Args.
            foreach (var param in parameters)
            {
                if (param.ParameterType.IsByRef)
                {
                    methodCallMessage.Args[index] = Wrap(methodCallMessage.Args[index], param.ParameterType, caller);
                }
                index++;
            }

            // The updated Args and ArgCount carry the out values back to the caller.
            return new ReturnMessage(result, methodCallMessage.Args, methodCallMessage.ArgCount, methodCallMessage.LogicalCallContext, methodCallMessage);
        }

        private static Type GetImpersonatedType(object instance, Type declaredType)
        {
            // The explicit checks run in this order, so an object that matches several of these
            // interfaces gets the first one listed.
            if (instance is Application) return typeof(Application);
            if (instance is Workbook) return typeof(Workbook);
            if (instance is Workbooks) return typeof(Workbooks);
            if (instance is Window) return typeof(Window);
            if (instance is Windows) return typeof(Windows);
            if (instance is Worksheet) return typeof(Worksheet);
            if (instance is Sheets) return typeof(Sheets);
            if (instance is Worksheets) return typeof(Worksheets);
            if (instance is ListObject) return typeof(ListObject);
            if (instance is ListObjects) return typeof(ListObjects);
            if (instance is Filters) return typeof(Filters);
            if (instance is Filter) return typeof(Filter);
            if (instance is ListColumn) return typeof(ListColumn);
            if (instance is ListColumns) return typeof(ListColumns);
            if (instance is AutoFilter) return typeof(AutoFilter);
            if (instance is ListRow) return typeof(ListRow);
            if (instance is ListRows) return typeof(ListRows);
            if (instance is Range) return typeof(Range);
            if (instance is Ranges) return typeof(Ranges);
            if (instance is Microsoft.Office.Interop.Excel.Name) return typeof(Microsoft.Office.Interop.Excel.Name);
            if (instance is Microsoft.Office.Interop.Excel.Names) return typeof(Microsoft.Office.Interop.Excel.Names);
            if (instance is Shape) return typeof(Shape);
            if (instance is Shapes) return typeof(Shapes);
            if (instance is CustomXMLParts) return typeof(CustomXMLParts);
            if (instance is CustomXMLPart) return typeof(CustomXMLPart);
            if (instance is OLEObject) return typeof(OLEObject);
            if (instance is OLEObjects) return typeof(OLEObjects);
            if (instance is CommandButton) return typeof(CommandButton);
            if (instance is COMAddIn) return typeof(COMAddIn);
            if (instance is COMAddIns) return typeof(COMAddIns);
            if (instance is CommandBarButton) return typeof(CommandBarButton);
            if (instance is CommandBar) return typeof(CommandBar);
            if (instance is CommandBarControls) return typeof(CommandBarControls);
            if (instance is CommandBars) return typeof(CommandBars);

            // Candidate interfaces come from the Excel, Forms and Office interop assemblies. Names
            // containing an underscore, Font, non-interfaces, types without a GUID and names like
            // IFoo are skipped, and where several types share a GUID the first is kept. The Lazy
            // is local, so the list is rebuilt each time this point is reached.
            var getKnownTypes = new Lazy<Dictionary<Guid, Type>>(() => typeof(_Application)
                .Assembly
                .ExportedTypes
                .Union(typeof(CommandButton).Assembly.ExportedTypes)
                .Union(typeof(CustomXMLParts).Assembly.ExportedTypes)
                .Where(t => !t.Name.Contains("_"))
                .Where(t => t.Name != "Font")
                .Where(t => t.IsInterface && t.GUID != Guid.Empty)
                .Where(t => !Regex.IsMatch(t.Name, @"^I[A-Z]"))
                .GroupBy(g => g.GUID)
                .ToDictionary(t => t.Key, t => t.First()));

            // GetIUnknownForObject adds a reference, so unk is released on both the match and the
            // no-match path. The pointer from a successful QueryInterface is released at once,
            // since only success matters; the first match in dictionary order wins.
            var unk = Marshal.GetIUnknownForObject(instance);
            foreach (var pair in getKnownTypes.Value)
            {
                var givenInterface = pair.Key;
                Marshal.QueryInterface(unk, ref givenInterface, out IntPtr ptr);
                if (ptr != IntPtr.Zero)
                {
                    Marshal.Release(ptr);
                    Marshal.Release(unk);
                    return pair.Value;
                }
            }
            Marshal.Release(unk);

            // With no match the declared type is used, but a declared type of object would give
            // the proxy no interface to present, so that case throws.
            if (declaredType == typeof(object))
            {
                throw new NotSupportedException("Cannot find COM type for this object!");
            }
            return declaredType;
        }
    }
}
