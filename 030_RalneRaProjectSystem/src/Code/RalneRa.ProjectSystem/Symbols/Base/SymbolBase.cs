/*
 * Base for symbols found at a text position. It tracks name, text and start index, reports an
 * "Undefined symbol" error when a subclass resolves no item, and offers no completions by default.
 */
using RalneRa.Engines;
using System;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem.Symbols.Base
{
	public abstract class SymbolBase
	{
		public abstract SymbolType Type { get; }
		public abstract object ReferencedItem { get; }
		public virtual string Description => null;
		public virtual string DisplayName => Name;
		public string Name { get; private set; }
		public string Text { get; private set; }
		public int StartIndex { get; set; }

		public virtual ErrorInfo GetError()
		{
			return ReferencedItem != null
				? null
				: new ErrorInfo(StartIndex, Text.Length, "Undefined symbol");
		}

		public SymbolBase(int startIndex, string name, string text)
		{
			StartIndex = startIndex;
			// At end of input, name and text are empty, so the symbol has zero length.
			if (text == "<EOF>")
			{
				Name = Text = string.Empty;
				return;
			}
			Name = name;
			Text = text;
		}

		public bool IsSelected(int caretPosition)
		{
			// The range includes both ends. For example, a start of 5 with text "abc" selects
			// caret positions 5 through 8.
			return caretPosition >= StartIndex && caretPosition <= StartIndex + Text.Length;
		}

		public virtual IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
		{
			return Array.Empty<ICompletionOption>();
		}

		public override string ToString()
		{
			return $"{Name}, {Type}";
		}
	}
}
