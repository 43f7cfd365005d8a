using Microsoft.Samples.Debugging.MdbgEngine;
using System.Diagnostics.SymbolStore;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneRa.Utils
{
    public static class MDbgFunctionExtensions
    {
        // line number of the sequence points that the compiler hides from the debugger
        private const int HiddenLine = 0xfeefee;

        public static bool IsAsyncOrEnumerator(this MDbgFunction function)
        {
            // async methods and iterators run in MoveNext of a generated state machine named <Method>d__N
            return Regex.IsMatch(function.FullName, @"<[^>]+>d__\d+\.MoveNext$");
        }

        public static uint? GetNextIp(this MDbgFunction function, uint ip)
        {
            var method = function.SymMethod;
            var count = method.SequencePointCount;
            var offsets = new int[count];
            var lines = new int[count];
            method.GetSequencePoints(offsets, new ISymbolDocument[count], lines, new int[count], new int[count], new int[count]);
            return Enumerable.Range(0, count)
                .Where(i => offsets[i] > ip && lines[i] != HiddenLine)
                .Select(i => (uint?)offsets[i])
                .FirstOrDefault();
        }
    }
}
