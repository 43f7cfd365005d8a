/*
 * Resolves a table reference by matching its name and optional schema against the tabular source
 * symbols visible in its scope, adding each match as an alternative. Its completions list every
 * visible source that has a tabular twice, once by short name and once by full name. Column
 * references hold one of these as their qualifier and compare its referenced item with candidate
 * sources.
 */
using System.Collections.Generic;
using System.Linq;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.Scopes;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem.Symbols
{
    public class TabularRefSymbol : RefSymbolBase
    {
        private readonly string _schemaName;
        private readonly string _defaultSchemaName;

        public TabularRefSymbol(string schemaName, string defaultSchemaName, NameScope scope, int position, string name, string text)
         : base(scope, position, name, text)
        {
            _schemaName = schemaName;
            _defaultSchemaName = defaultSchemaName;
        }

        protected override bool ProcessSourceSymbol(TabularSourceBaseSymbol sourceSymbol)
        {
            // With no schema written, the source's own schema is substituted, so an unqualified
            // name is checked against each source under that source's schema rather than a typed
            // one.
            if (sourceSymbol.Tabular.CheckName(Name, string.IsNullOrWhiteSpace(_schemaName) ? sourceSymbol.Tabular.Schema : _schemaName, _defaultSchemaName))
            {
                AddAlternative(sourceSymbol.ReferencedItem as CatalogItemBase, sourceSymbol.Type);
                // Returning true reports the match to the calling base logic; false leaves the
                // source unused.
                return true;
            }
            return false;
        }

        public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
        {
            var res = new List<ICompletionOption>();

            // Display text is the tabular's name but the inserted text quotes the source symbol's
            // Name; for TabularInlineSymbol these are the same, as its Name comes from the
            // tabular.
            res.AddRange(VisibleSources.Where(s => s.Tabular != null).Select(s =>
                new Alternative(
                    s.Type, StartIndex, s.Tabular.Name, Text, () =>
                        identifierService.QuoteIdentifier(s.Name),
                        0,
                        s.Tabular.Description)).Cast<ICompletionOption>());

            // Unlike the column symbol, no schema filter is applied here, so sources without a
            // schema also get a full-name entry.
            res.AddRange(VisibleSources.Where(s => s.Tabular != null).Select(s =>
                new Alternative(s.Type, StartIndex,
                    s.Tabular.FullName, Text, () => s.Tabular.GetEscapedQualifiedName(identifierService), 0,
                    s.Tabular.Description)).Cast<ICompletionOption>());
            return res;
        }
    }
}
