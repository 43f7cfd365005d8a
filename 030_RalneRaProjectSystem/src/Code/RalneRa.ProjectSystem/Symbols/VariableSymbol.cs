/*
 * A symbol for a local variable that resolves to the item given at construction. It offers
 * completion names and can be marked as a redefinition of an earlier declaration.
 */
using RalneRa.Engines;
using RalneRa.ProjectSystem.Symbols.Base;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.Symbols
{
	public class VariableSymbol : SymbolBase
	{
		private readonly IEnumerable<string> _alternativeSymbols;
		private readonly object _item;
		private int? _redefinitionOriginalLine;

		public override SymbolType Type => SymbolType.Variable;

		public override object ReferencedItem => _item;

		public VariableSymbol(object item, int index, string name, IEnumerable<string> alternativeSymbols) : base(index,
			name, name)
		{
			_item = item;
			_alternativeSymbols = alternativeSymbols;
		}

		public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
		{
			// Null alternatives give no completions. Otherwise each name becomes a Variable
			// completion placed at this symbol's start and labelled "local variable".
			return (_alternativeSymbols ?? System.Array.Empty<string>())
				.Select(a => new Alternative(SymbolType.Variable, StartIndex, a, Name, "local variable"))
				.Cast<ICompletionOption>().AsReadonly();
		}

		public void SetRedefinitionError(int line)
		{
			// This records the line of the earlier definition, and GetError then reports it.
			_redefinitionOriginalLine = line;
		}

		public override ErrorInfo GetError()
		{
			return _redefinitionOriginalLine.HasValue
				? new ErrorInfo(StartIndex, Text.Length, $"Symbol already defined in line {_redefinitionOriginalLine}")
				: base.GetError();
		}
	}
}
