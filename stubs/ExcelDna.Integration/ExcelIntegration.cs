// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// registers functions with the host under the names their attributes give; the in-memory Excel then calls them by name
// from formulas and Application.Run, missing arguments filled as Excel-DNA fills them, errors given as Excel's errors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Interop.Excel.InMemory;

namespace ExcelDna.Integration
{
    public static class ExcelIntegration
    {
        public static void RegisterDelegates(List<Delegate> delegates, List<object> methodAttributes, List<List<object>> argumentAttributes)
        {
            for (int i = 0; i < delegates.Count; i++)
            {
                var target = delegates[i];
                Register((methodAttributes[i] as ExcelFunctionAttribute)?.Name ?? target.Method.Name, target.GetType().GetMethod("Invoke"), args => target.DynamicInvoke(args));
            }
        }

        public static void RegisterMethods(List<MethodInfo> methods, List<object> functionAttributes, List<List<object>> parameterAttributes)
        {
            for (int i = 0; i < methods.Count; i++)
            {
                var method = methods[i];
                Register((functionAttributes[i] as ExcelFunctionAttribute)?.Name ?? method.Name, method, args => method.Invoke(null, args));
            }
        }

        private static void Register(string name, MethodInfo signature, Func<object[], object> invoke)
        {
            var excel = ExcelDnaUtil.Application as InMemoryApplication
                ?? throw new InvalidOperationException("Functions can only be registered while an add-in is loaded into Excel.");
            var parameters = signature.GetParameters();
            excel.Functions[name] = args =>
            {
                var result = invoke(parameters
                    .Select((p, i) => i < args.Length && !(args[i] is Missing)
                        ? args[i]
                        : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : (object)Missing.Value)
                    .ToArray());
                return result is ExcelError error ? unchecked((int)0x800A0000) + 2000 + (int)error : result;
            };
        }
    }
}
