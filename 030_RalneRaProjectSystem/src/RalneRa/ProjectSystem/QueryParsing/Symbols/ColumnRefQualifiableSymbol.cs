/*
 * Represents a column reference that may be prefixed by a table qualifier, and supplies its
 * resolution and its autocomplete list. With no qualifier, any visible source may resolve it, and
 * completions mix source names, functions, alias columns and, when the name is ambiguous,
 * owner-qualified columns. With a qualifier, only the source whose referenced item is the
 * qualifier's item is passed on to the base resolution, and completions are that tabular's
 * columns. Alias columns added through AddVisibleColumnAlias feed the unqualified completions and
 * can themselves become the resolved reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.Tools;
using RalneRa.ProjectSystem.Scopes;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem.Symbols
{
    public class ColumnRefQualifiableSymbol : ColumnRefSymbol
    {
        /// <summary>
        /// Alias columns collected by AddVisibleColumnAlias; they are read only in the unqualified
        /// branch of GetAutocompleteAlternatives.
        /// </summary>
        private readonly List<ColumnInfo> _aliasSymbolAlternatives = new List<ColumnInfo>();

        public TabularRefSymbol QualifierSymbol { get; private set; }

        private readonly IEnumerable<FunctionScalar> _functionsToOffer;

        /// <summary>
        /// Always stores the column for completion, but also resolves to it only when the reference
        /// is unqualified, the names match ignoring case, and ReferencePossibilities is still empty
        /// at the time of the call.
        /// </summary>
        public void AddVisibleColumnAlias(ColumnInfo column)
        {
            _aliasSymbolAlternatives.Add(column);

            /*if there's no ref to resolve, but we have alias symbol to supply, and it has the proper name, auto-complete it*/
            if (QualifierSymbol == null && column != null && string.Equals(column.Name, Name, StringComparison.OrdinalIgnoreCase) &&
                ReferencePossibilities.Count() == 0)
                AddAlternative(column, SymbolType.Column);
        }


        public ColumnRefQualifiableSymbol(NameScope scope, int position, string name, string text,
            TabularRefSymbol qualifierSymbol,
            IEnumerable<FunctionScalar> functionsToOffer)
            : base(scope, position, name, text)
        {
            this.QualifierSymbol = qualifierSymbol;
            _functionsToOffer = functionsToOffer;
        }

        public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
        {
            var alternatives = new List<Alternative>();
            
            /*if no qualifier symbol is present, use the visible sources and linked symbols*/
            if (QualifierSymbol == null)
            {
                // Cast<Alternative> requires the base list to hold Alternative instances; any
                // other ICompletionOption makes enumeration throw InvalidCastException.
                alternatives.AddRange(base.GetAutocompleteAlternatives(identifierService).Cast<Alternative>());
                // Only sources whose tabular has a non-blank schema get a schema-qualified entry,
                // while the next list adds the bare quoted name for every source with a tabular.
                alternatives.AddRange(VisibleSources.Where(s => s.Tabular != null && !string.IsNullOrWhiteSpace(s.Tabular.Schema)).Select(s =>
                                                                                                                                                new Alternative(s.Type, StartIndex,
                                                                                                                                                    s.Tabular.FullName, Text,
                                                                                                                                                    () => s.Tabular.GetEscapedQualifiedName(identifierService), 0,
                                                                                                                                                    s.Tabular.Description)));
                alternatives.AddRange(VisibleSources.Where(s => s.Tabular != null).Select(s =>
                                                                                          new Alternative(s.Type, StartIndex,
                                                                                              s.Name, Text, () => identifierService.QuoteIdentifier(s.Tabular.Name), 0,
                                                                                              s.Tabular.Description)));
                // Each function is inserted with "()" appended; the number passed is 0 for
                // parameterless functions and -1 for any that take parameters.
                alternatives.AddRange(_functionsToOffer.Select(f => new Alternative(SymbolType.Function, StartIndex,
                    f.Name, Text, () => $"{f.GetEscapedQualifiedName(identifierService)}{"()"}", f.Parameters.Count == 0 ? 0 : -1, f.Description)));
                alternatives.AddRange(_aliasSymbolAlternatives.Select(c =>
                                                                      new Alternative((c.IsHidden ? SymbolType.Hidden : SymbolType.Column), StartIndex,
                                                                          c.Name, Text, () => identifierService.QuoteIdentifier(c.Name), 0,
                                                                          c.Description)).ToArray());

                // More than one possibility means the bare name is ambiguous, so each candidate is
                // offered as Owner.Name + "." + Name; columns "id" in orders and customers give
                // "orders.id" and "customers.id". The Cast requires every possibility to be a
                // ColumnInfo.
                if (ReferencePossibilities.Count() > 1)
                {
                    alternatives.AddRange(ReferencePossibilities.Cast<ColumnInfo>().Select(r => new Alternative(SymbolType.Command,
                                                                                                                StartIndex,
                                                                                                                r.Owner.Name + "." + r.Name, Text, () => r.GetEscapedQualifiedName(identifierService), 0,
                                                                                                                r.Description)));
                    // The == comparison is ordinal and case-sensitive, and it drops every entry
                    // whose display text equals Name, including base, source and alias entries,
                    // leaving the qualified forms.
                    alternatives.RemoveAll(a => a.DisplayText == this.Name); /*Deal with "a.a"*/
                }
            }
            else if (QualifierSymbol != null && QualifierSymbol.ReferencedItem is ITabularInfo tabular)
            {
                alternatives.AddRange(
                    (QualifierSymbol.ReferencedItem as ITabularInfo).Columns.Select(c => new Alternative(c.IsHidden ? SymbolType.Hidden : SymbolType.Column,
                        StartIndex,
                        c.Name, Text, () => identifierService.QuoteIdentifier(c.Name),
                        0, c.Description)));
            }

            return alternatives.Cast<ICompletionOption>().AsReadonly();
        }

        /// <summary>
        /// Referenced items are compared by reference, so a qualified column reaches base
        /// resolution only through the exact source its qualifier resolved to.
        /// </summary>
        protected override bool ProcessSourceSymbol(TabularSourceBaseSymbol sourceSymbol)
        {
            return (QualifierSymbol == null || QualifierSymbol.ReferencedItem == sourceSymbol.ReferencedItem) && base.ProcessSourceSymbol(sourceSymbol);
        }
    }
}
