/*
 * Defines a function-typed ad hoc symbol built from a routine name, passing an empty string array
 * to the base.
 */
using RalneRa.Engines;
using RalneRa.ProjectSystem.Symbols.Base;
using System;

namespace RalneRa.ProjectSystem.Symbols
{
    public class RoutineSymbol : AdHocSymbol
    {
        /// <summary>
        /// The second base argument prefixes the full type name, so "foo" gives
        /// "RalneRa.ProjectSystem.Symbols.RoutineSymbol:foo".
        /// </summary>
        public RoutineSymbol(int startIndex, string name) : base(startIndex, $"{typeof(RoutineSymbol)}:{name}", name, name, Array.Empty<string>(), SymbolType.Function)
        {
        }
    }
}
