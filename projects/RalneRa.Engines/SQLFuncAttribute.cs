using System;

namespace RalneRa.Engines
{
    /// <summary>
    /// Marks a method that <see cref="SQLiteEngine.BindFunctionAsync"/> binds as a scalar SQL function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SQLFuncAttribute : Attribute
    {
    }
}
