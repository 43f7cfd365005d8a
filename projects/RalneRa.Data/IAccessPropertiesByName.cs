using System;

namespace RalneRa.Data
{
    public interface IAccessPropertiesByName
    {
        object this[string name] { get; }
        Type GetColumnType(string name);
    }
}
