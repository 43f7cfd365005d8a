/*
 * Supplies what a Roslyn compilation needs for one language: additional reference strings,
 * compilation options and parse options.
 */
using Microsoft.CodeAnalysis;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem
{
    public interface ICompilationProvider
    {
        string Language { get; }

        IEnumerable<string> GetAdditionalReferences();

        CompilationOptions GetCompilationOptions();

        ParseOptions GetParseOptions();
    }
}
