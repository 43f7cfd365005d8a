/*
 * Creates a Writer symbol keyed by this type's full name plus the name, with the given writer
 * names passed through.
 */
using RalneRa.Engines;
using RalneRa.ProjectSystem.Symbols.Base;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem.Symbols
{
	public class WriterNameSymbol : AdHocSymbol
	{
		public WriterNameSymbol(int startIndex, string name, IEnumerable<string> writerNames)
			: base(startIndex, $"{typeof(WriterNameSymbol)}:{name}", name, name, writerNames, SymbolType.Writer)
		{
		}
	}
}
