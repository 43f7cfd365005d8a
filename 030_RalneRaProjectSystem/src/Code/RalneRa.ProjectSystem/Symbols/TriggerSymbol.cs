/*
 * Creates an Event symbol keyed by this type's full name plus the name, with no alternatives.
 */
using RalneRa.Engines;
using RalneRa.ProjectSystem.Symbols.Base;
using System;

namespace RalneRa.ProjectSystem.Symbols
{
	public class TriggerSymbol : AdHocSymbol
	{
		public TriggerSymbol(int startIndex, string name)
			: base(startIndex, $"{typeof(TriggerSymbol)}:{name}", name, name, Array.Empty<string>(), SymbolType.Event)
		{
		}
	}
}
