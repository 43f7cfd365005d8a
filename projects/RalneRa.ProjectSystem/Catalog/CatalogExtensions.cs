using System.Collections.Generic;
using System.Linq;

namespace RalneRa.ProjectSystem
{
    public static class CatalogExtensions
    {
        /// <summary>
        /// The database's tables together with the tables of the script's data context.
        /// </summary>
        public static IEnumerable<TableInfo> GetAllTables(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<TableInfo>();

        /// <summary>
        /// The database's own tables.
        /// </summary>
        public static IEnumerable<TableInfo> GetTables(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<TableInfo>().Where(t => !(t is TableImportedInfo));

        public static IEnumerable<TableImportedInfo> GetImportedTables(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<TableImportedInfo>();

        public static IEnumerable<ViewInfo> GetViews(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<ViewInfo>();

        public static IEnumerable<VariableInfo> GetVariables(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<VariableInfo>();

        public static IEnumerable<FunctionBase> GetAllFunctions(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<FunctionBase>();

        public static IEnumerable<FunctionScalar> GetScalarFunctions(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<FunctionScalar>();

        public static IEnumerable<FunctionTabular> GetTableValuedFunctions(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<FunctionTabular>();

        public static IEnumerable<StoredProcedureInfo> GetStoredProcedures(this IEnumerable<CatalogItemBase> catalog) => catalog.OfType<StoredProcedureInfo>();
    }
}
