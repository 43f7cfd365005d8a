/*
 * A symbol for a window of rows that resolves to the item it is given and offers the supplied
 * names as completions.
 */
using RalneRa.Engines;
using RalneRa.Tools;
using RalneRa.ProjectSystem.Symbols.Base;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.ProjectSystem.Symbols
{
	public class WindowSymbol : SymbolBase
	{
		private readonly IEnumerable<string> _alternativeSymbols;
		private readonly object _item;

		public override SymbolType Type => SymbolType.SQLWindow;

		public override object ReferencedItem => _item;

		public WindowSymbol(object item, int index, string name, IEnumerable<string> alternativeSymbols) : base(index,
			name, name)
		{
			_item = item;
			_alternativeSymbols = alternativeSymbols;
		}

		public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
		{
			// Null alternatives give no completions. Otherwise each name becomes an SQLWindow
			// completion placed at this symbol's start.
			return (_alternativeSymbols ?? System.Array.Empty<string>())
				.Select(a => new Alternative(SymbolType.SQLWindow, StartIndex, a, Name, "Window of rows"))
				.Cast<ICompletionOption>().AsReadonly();
		}
	}
}
