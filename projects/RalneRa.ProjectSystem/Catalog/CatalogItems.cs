using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalneRa.Engines;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// An item of a script's catalog: what the object explorer shows and what the SQL analysis resolves names against.
    /// </summary>
    public abstract class CatalogItemBase
    {
        protected CatalogItemBase(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public virtual string FullName => Name;

        public string Description { get; set; }

        protected CatalogItemBase Copy(string name)
        {
            var clone = (CatalogItemBase)MemberwiseClone();
            clone.Name = name;
            return clone;
        }
    }

    public abstract class DbObjectInfo : CatalogItemBase
    {
        protected DbObjectInfo(string schema, string name) : base(name)
        {
            Schema = schema;
        }

        public string Schema { get; private set; }

        public string Category { get; set; }

        public override string FullName => string.IsNullOrEmpty(Schema) ? Name : $"{Schema}.{Name}";

        public string GetEscapedQualifiedName(IdentifierService identifierService)
            => string.IsNullOrEmpty(Schema) ? identifierService.QuoteIdentifier(Name) : $"{identifierService.QuoteIdentifier(Schema)}.{identifierService.QuoteIdentifier(Name)}";

        /// <summary>
        /// An unqualified name is looked up in the default schema; with no default schema, or an object without a schema, any schema matches.
        /// </summary>
        public bool CheckName(string nameToCheck, string schemaToCheck, string defaultSchema)
        {
            var schema = string.IsNullOrEmpty(schemaToCheck) ? defaultSchema : schemaToCheck;
            return string.Equals(Name, nameToCheck, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(schema) || string.IsNullOrEmpty(Schema) || string.Equals(Schema, schema, StringComparison.OrdinalIgnoreCase));
        }

        protected DbObjectInfo Copy(string schema, string name)
        {
            var clone = (DbObjectInfo)Copy(name);
            clone.Schema = schema;
            return clone;
        }
    }

    public abstract class DbTabularObjectInfoBase : DbObjectInfo, ITabularInfo
    {
        private ColumnInfo[] columns;

        protected DbTabularObjectInfoBase(string schema, string name, IEnumerable<ColumnInfo> columns) : base(schema, name)
        {
            this.columns = columns.Select(c => c.WithOwner(this)).ToArray();
        }

        public IEnumerable<ColumnInfo> Columns => columns;

        public ITabularInfo CloneAs(string aliasName)
        {
            var clone = (DbTabularObjectInfoBase)Copy("", aliasName);
            clone.columns = columns.Select(c => c.WithOwner(clone)).ToArray();
            return clone;
        }
    }

    public class TableInfo : DbTabularObjectInfoBase
    {
        public TableInfo(string schema, string name, long? rowCount, IEnumerable<ColumnInfo> columns) : base(schema, name, columns)
        {
            RowCount = rowCount;
        }

        public long? RowCount { get; }
    }

    /// <summary>
    /// A table of the script's data context (a workbook table), as the script's engine sees it: its name has the engine's prefix for temporary tables.
    /// </summary>
    public class TableImportedInfo : TableInfo
    {
        public TableImportedInfo(string prefix, string name, IEnumerable<ColumnInfo> columns) : base("", prefix + name, null, columns)
        {
            Prefix = prefix;
        }

        public string Prefix { get; }
    }

    public class ViewInfo : DbTabularObjectInfoBase
    {
        public ViewInfo(string schema, string name, IEnumerable<ColumnInfo> columns) : base(schema, name, columns)
        {
        }
    }

    public class ColumnInfo : CatalogItemBase
    {
        public ColumnInfo(string name, string typeName, bool isHidden = false) : base(name)
        {
            TypeName = typeName;
            IsHidden = isHidden;
        }

        public string TypeName { get; }

        public bool IsHidden { get; }

        /// <summary>
        /// The table, view or function the column belongs to.
        /// </summary>
        public CatalogItemBase Owner { get; private set; }

        internal ColumnInfo WithOwner(CatalogItemBase owner)
        {
            var column = Owner == null ? this : (ColumnInfo)Copy(Name);
            column.Owner = owner;
            return column;
        }

        public string GetEscapedQualifiedName(IdentifierService identifierService)
            => Owner == null ? identifierService.QuoteIdentifier(Name) : $"{identifierService.QuoteIdentifier(Owner.Name)}.{identifierService.QuoteIdentifier(Name)}";
    }

    public class ParameterInfo : CatalogItemBase, IParameterInfo
    {
        public ParameterInfo(string name, string type) : base(name)
        {
            Type = type;
        }

        public string Type { get; }

        public bool Optional { get; set; }
    }

    /// <summary>
    /// A variable of the script's data context (a workbook name), or a parameter the script declares.
    /// </summary>
    public class VariableInfo : CatalogItemBase
    {
        public VariableInfo(string name, Type type) : base(name)
        {
            Type = type;
        }

        public Type Type { get; }

        public string TypeName => Type?.Name;
    }

    public abstract class FunctionBase : DbObjectInfo, IFunctionInfo
    {
        protected FunctionBase(string schema, string name, IEnumerable<IParameterInfo> parameters) : base(schema, name)
        {
            Parameters = new ReadOnlyCollection<IParameterInfo>(parameters.ToList());
        }

        public IReadOnlyCollection<IParameterInfo> Parameters { get; }

        public abstract string ReturnTypeName { get; }
    }

    public class FunctionScalar : FunctionBase
    {
        public FunctionScalar(string schema, string name, IEnumerable<IParameterInfo> parameters, ColumnInfo output) : base(schema, name, parameters)
        {
            Output = output;
        }

        public ColumnInfo Output { get; }

        public bool IsAggregate { get; set; }

        public override string ReturnTypeName => Output?.TypeName;
    }

    public class FunctionTabular : FunctionBase, ITabularInfo
    {
        private ColumnInfo[] columns;

        public FunctionTabular(string schema, string name, IEnumerable<IParameterInfo> parameters, IEnumerable<ColumnInfo> columns) : base(schema, name, parameters)
        {
            this.columns = columns.Select(c => c.WithOwner(this)).ToArray();
        }

        public IEnumerable<ColumnInfo> Columns => columns;

        public override string ReturnTypeName => "table";

        public ITabularInfo CloneAs(string aliasName)
        {
            var clone = (FunctionTabular)Copy("", aliasName);
            clone.columns = columns.Select(c => c.WithOwner(clone)).ToArray();
            return clone;
        }
    }

    public class StoredProcedureInfo : DbObjectInfo
    {
        public StoredProcedureInfo(string schema, string name, IEnumerable<IParameterInfo> parameters) : base(schema, name)
        {
            Parameters = new ReadOnlyCollection<IParameterInfo>(parameters.ToList());
        }

        public IReadOnlyCollection<IParameterInfo> Parameters { get; }
    }
}
