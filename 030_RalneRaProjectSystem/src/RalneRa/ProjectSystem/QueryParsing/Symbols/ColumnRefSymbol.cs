/*
 * Resolves a column reference by matching its name against the columns of tabular sources, and
 * offers every column of the visible sources as completion options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Engines;
using RalneRa.Tools;
using RalneRa.ProjectSystem.Scopes;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem.Symbols
{
    public class ColumnRefSymbol : RefSymbolBase
    {
        public override SymbolType Type => SymbolType.Column;

        public ColumnRefSymbol(NameScope scope, int position, string name, string text) 
            : base(scope, position, name, text)
        {
        }

        /// <summary>
        /// Takes only the first column whose name equals the reference name ignoring case, so "id"
        /// matches "ID". It returns false when the source has no tabular data or no column matches,
        /// and adds an alternative only on a match.
        /// </summary>
        protected override bool ProcessSourceSymbol(TabularSourceBaseSymbol sourceSymbol)
        {
            bool res = false;
            if (sourceSymbol.Tabular != null)
            {
                var potentialColumnMatch = sourceSymbol.Tabular.Columns.FirstOrDefault(c => String.Equals(c.Name, Name, StringComparison.OrdinalIgnoreCase));
                if (potentialColumnMatch != null)
                {
                    AddAlternative(potentialColumnMatch, SymbolType.Column);
                    res = true;
                }
            }

            return res;
        }

        public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
        {
            // Hidden columns are still offered, tagged as Hidden. Quoting is wrapped in a
            // delegate, so identifierService is called only when the option's text is requested.
            return VisibleSources.Where(s => s.Tabular != null).SelectMany(s => s.Tabular.Columns.Select(c => new Alternative(c.IsHidden ? SymbolType.Hidden : SymbolType.Column,
                StartIndex,
                c.Name, Text, () => identifierService.QuoteIdentifier(c.Name),
                0, c.Description))).Cast<ICompletionOption>().AsReadonly();
        }
    }
}
