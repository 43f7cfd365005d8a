using System;

namespace RalneRa.Engines
{
    /// <summary>
    /// Marks a method returning IEnumerable&lt;T&gt; that <see cref="SQLiteEngine.BindFunctionAsync"/> binds as a table-valued SQL function.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SQLFuncTabularAttribute : Attribute
    {
    }
}
