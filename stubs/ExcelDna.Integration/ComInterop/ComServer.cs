// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// registers the loaded add-ins' COM-visible classes under their ProgIds, as Excel-DNA's COM server does for VBA's
// CreateObject; ComServer.CreateObject plays VBA's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ExcelDna.Integration;

namespace ExcelDna.ComInterop
{
    public static class ComServer
    {
        private static readonly Dictionary<string, Type> registered = new Dictionary<string, Type>();

        public static void DllRegisterServer()
        {
            var comTypes = ExcelDnaStandIn.addIns
                .Select(a => a.GetType().Assembly)
                .Distinct()
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttributes(typeof(ProgIdAttribute), false).Any()
                    && t.GetCustomAttributes(typeof(ComVisibleAttribute), false).OfType<ComVisibleAttribute>().Any(c => c.Value));
            foreach (var type in comTypes)
            {
                registered[((ProgIdAttribute)type.GetCustomAttributes(typeof(ProgIdAttribute), false)[0]).Value] = type;
            }
        }

        private static IEnumerable<Type> LoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public static void DllUnregisterServer()
        {
            registered.Clear();
        }

        public static object CreateObject(string progId)
        {
            return registered.TryGetValue(progId, out var type)
                ? Activator.CreateInstance(type)
                : throw new COMException($"Cannot create ActiveX component '{progId}'.", unchecked((int)0x800401F3));
        }
    }
}
