/*
 * Represents a reference to a named range, with the known range names as its completions. A valid
 * symbol references an object holding its Name and a null Schema, and an invalid one references
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using RalneRa.Engines;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem.Symbols
{
    public class ExcelRangeSymbol : SymbolBase
    {
        private readonly bool _isValid;
        private readonly IEnumerable<string> _namedRanges;

        public ExcelRangeSymbol(int startIndex, string name, string text, bool isValid, IEnumerable<string> namedRanges) 
         : base(startIndex, name, text)
        {
            _isValid = isValid;
            _namedRanges = namedRanges;
        }

        /// <summary>
        /// A new anonymous object is created on every read, so two reads are never the same
        /// instance.
        /// </summary>
        public override object ReferencedItem => _isValid ? new { Name, Schema = (string)null } : null;
        public override SymbolType Type => SymbolType.PreprocessorVariable;

        public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
        {
            // No insertion-text function is passed, unlike the other symbols.
            return _namedRanges.Select(r => new Alternative(SymbolType.PreprocessorVariable, StartIndex, r, Text, null)).Cast<ICompletionOption>();
        }
    }
}
