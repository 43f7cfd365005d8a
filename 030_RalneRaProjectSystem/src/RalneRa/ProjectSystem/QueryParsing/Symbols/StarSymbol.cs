/*
 * Represents a star column reference, optionally qualified by a table reference, that gathers the
 * non-hidden columns of matching sources. Each processed source appends its columns and rebuilds a
 * composite column whose name lists every gathered column with its type, one per line. That
 * composite is the symbol's referenced item and description. Autocomplete offers one Expand
 * command that replaces the star, or "qualifier.*", with a comma-separated list of the gathered
 * columns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.Scopes;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem.Symbols
{
    public class StarSymbol : RefSymbolBase
    {
        public TabularRefSymbol QualifierSymbol { get; private set; }

        private readonly List<ColumnInfo> _includedColumns = new List<ColumnInfo>();

        public override SymbolType Type => SymbolType.MultiColumn;

        public override object ReferencedItem => _compositeColumn;

        /// <summary>
        /// Built with QuoteMethod.None for the composite description text, independent of the
        /// quoting a caller passes to autocomplete.
        /// </summary>
        static readonly IdentifierService TransparentIdentifierService = new IdentifierService(QuoteMethod.None, "");

        /// <summary>
        /// Stays an empty placeholder until a matching source is processed.
        /// </summary>
        private ColumnInfo _compositeColumn = new ColumnInfo("", "");

        public override string DisplayName => Type.ToString();
        public override string Description => _compositeColumn.Name;

        public IEnumerable<ColumnInfo> IncludedColumns => _includedColumns.AsEnumerable();


        public StarSymbol(NameScope scope, int position, TabularRefSymbol qualifier) : base(scope, position, "*", "*")
        {
            QualifierSymbol = qualifier;
        }

        protected override bool ProcessSourceSymbol(TabularSourceBaseSymbol sourceSymbol)
        {
            // An unqualified star accepts every source. A qualified one accepts only the source
            // whose referenced item compares equal with == to the qualifier's. The method returns
            // true either way.
            if (QualifierSymbol == null || QualifierSymbol.ReferencedItem == sourceSymbol.ReferencedItem)
            {
                _includedColumns.AddRange(sourceSymbol.Tabular.Columns.Where(c => !c.IsHidden));

                var described = new StringBuilder();

                foreach (var colDef in GetIncludedColumns(TransparentIdentifierService))
                    described.AppendFormat("{0} ({1})\r\n", colDef.Key, colDef.Value);

                // Rebuilt from all columns gathered so far. The trailing line break is trimmed, so
                // the name ends with the last column's type.
                _compositeColumn = new ColumnInfo(described.ToString().TrimEnd('\r', '\n'), "composite", false);
            }

            return true;
        }

        public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
        {
            var alternatives = new List<ICompletionOption>();

            // No Expand command is offered when no columns were gathered.
            if (IncludedColumns.Count() > 0)
            {
                var sb = new StringBuilder();

                // Unqualified stars qualify only names that repeat. Qualified stars qualify every
                // column.
                if (QualifierSymbol == null)
                {
                    var pairs = GetIncludedColumns(identifierService);
                    foreach (var colDef in pairs)
                        sb.AppendFormat("{0}, ", colDef.Key);
                }
                else
                {
                    foreach (ColumnInfo col in _includedColumns)
                        sb.AppendFormat("{0}, ", PrepareIdentifier(col, qualify: true, identifierService: identifierService));
                }

                // For "t.*" the replacement starts at the qualifier, so the whole "t.*" text is
                // replaced. The trailing ", " is trimmed.
                alternatives.Add(
                    new Alternative(SymbolType.Command, QualifierSymbol == null ? StartIndex : QualifierSymbol.StartIndex, "Expand",
                        QualifierSymbol == null ? "*" : $"{QualifierSymbol.Text}.*",
                        () => sb.ToString().TrimEnd(' ', ','), 0, () => null));
            }

            return alternatives;
        }

        /// <summary>
        /// Qualifies a name only when two or more gathered columns share it. For A.id, A.name,
        /// B.id, both id columns get qualified names while name stays plain. Re-sorting by original
        /// index restores column order. The second grouping keeps the first type for identical
        /// prepared names, because dictionary keys must be unique.
        /// </summary>
        Dictionary<string, string> GetIncludedColumns(IdentifierService identifierService)
        {
            return _includedColumns.Select((c, i) => new { Col = c, Idx = i })
                    .GroupBy(c => c.Col.Name)
                    .SelectMany(g => g.Select(ci => new { Name = PrepareIdentifier(item: ci.Col, qualify: g.Count() > 1, identifierService: identifierService), ci.Idx, Type = ci.Col.TypeName })).OrderBy(ci => ci.Idx)
                    .GroupBy(ci => ci.Name)
                    .ToDictionary(g => g.Key, g => g.First().Type);
        }

        /// <summary>
        /// Returns the quoted bare name, or the column's escaped qualified name when qualify is
        /// set.
        /// </summary>
        string PrepareIdentifier(ColumnInfo item, bool qualify, IdentifierService identifierService)
        {
            if (!qualify)
                return identifierService.QuoteIdentifier(item.Name);
            else
                return item.GetEscapedQualifiedName(identifierService);
        }
    }
}
