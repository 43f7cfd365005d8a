/*
 * Resolves a function call against a catalog once, in the constructor, and afterwards offers every
 * catalog function as a completion. DisplayName and Description come from the resolved function,
 * so both are null when nothing matched.
 */
using System.Collections.Generic;
using System.Linq;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.Tools;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem.Symbols
{
    public class FunctionSymbol : SymbolBase
    {
        private readonly FunctionBase _referencedFunction;
        private readonly IEnumerable<CatalogItemBase> _catalog;
        private readonly string defaultSchema;

        public override string DisplayName => (ReferencedItem as CatalogItemBase)?.FullName;
        public override string Description => (ReferencedItem as CatalogItemBase)?.Description;

        public override SymbolType Type => SymbolType.Function;

        public override object ReferencedItem => _referencedFunction;

        public FunctionSymbol(int position, string name, string schemaName, string text, IEnumerable<CatalogItemBase> catalog, string defaultSchema) : base(position, name, text)
        {
            _catalog = catalog;
            this.defaultSchema = defaultSchema;
            // Matching uses the name, the schema written in the query and the default schema;
            // FirstOrDefault keeps the first match in catalog order, or null if none.
            _referencedFunction = CatalogExtensions.GetAllFunctions(_catalog).FirstOrDefault(f => f.CheckName(Name, schemaName, defaultSchema));
        }

        public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
        {
            // Every function is listed with its full name for display, and the escaped qualified
            // name is computed only when the insertion function is called.
            return CatalogExtensions.GetAllFunctions(_catalog).Select(f => new Alternative(SymbolType.Function, StartIndex, f.FullName, Text, () => f.GetEscapedQualifiedName(identifierService), 0,f.Description)).Cast<ICompletionOption>().AsReadonly();
        }
    }
}
