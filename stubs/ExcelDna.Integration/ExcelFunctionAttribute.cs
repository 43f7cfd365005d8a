// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// the attributes that describe a function and its arguments when it is registered.
using System;

namespace ExcelDna.Integration
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public string Name;
        public string Description;
        public bool IsHidden;
        public bool IsVolatile;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name;
        public string Description;
    }
}
