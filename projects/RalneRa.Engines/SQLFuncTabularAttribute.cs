using System;

namespace RalneRa.Engines
{
    [AttributeUsage(AttributeTargets.Method)]
    public class SQLFuncTabularAttribute : Attribute
    {
    }
}
