using System.Collections.Generic;
using System.Linq;
using RalneRa.Engines;

namespace RalneRa.ProjectSystem.Symbols.Base
{
    /// <summary>
    /// A symbol the script finds outside the SQL parse (preprocessor outputs, triggers, routines): it refers to the given item
    /// and offers the given names for completion.
    /// </summary>
    public class AdHocSymbol : SymbolBase
    {
        private readonly object referencedItem;
        private readonly IEnumerable<string> alternatives;
        private readonly SymbolType type;

        public AdHocSymbol(int startIndex, object referencedItem, string name, string text, IEnumerable<string> alternatives, SymbolType type)
            : base(startIndex, name, text)
        {
            this.referencedItem = referencedItem;
            this.alternatives = alternatives;
            this.type = type;
        }

        public override SymbolType Type => type;

        public override object ReferencedItem => referencedItem;

        public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
            => alternatives.Select(a => new Alternative(type, StartIndex, a, Text)).Cast<ICompletionOption>().ToList();
    }
}
