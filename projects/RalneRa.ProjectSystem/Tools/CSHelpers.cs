using System.Collections.Generic;
using RalneRa.ProjectSystem.CodeAnalysis;

namespace RalneRa.ProjectSystem.Tools
{
    public static class CSHelpers
    {
        /// <summary>
        /// The symbol type of a Roslyn completion item or symbol from its tags.
        /// </summary>
        public static SymbolType GetSymbolType(IEnumerable<string> tags) => TreeWalkerCS.GetSymbolType(tags);
    }
}
