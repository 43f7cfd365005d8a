/*
 * Describes a table-like object by schema, name, description and columns. CloneAs yields a copy
 * under an alias name, GetEscapedQualifiedName builds an escaped name through an identifier
 * service, and CheckName compares a given name and schema against this object using a default
 * schema.
 */
using RalneRa.Data;
using RalneRa.Data.Tools;
using RalneRa.Engines;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem
{
    public interface ITabularInfo
    {
        string FullName { get; }

        string Schema { get; }

        string Name { get; }

        string Description { get; }

        IEnumerable<ColumnInfo> Columns { get; }

        ITabularInfo CloneAs(string aliasName);
        string GetEscapedQualifiedName(IdentifierService identifierService);
        bool CheckName(string nameToCheck, string schemaToCheck, string defaultSchema);
    }
}
