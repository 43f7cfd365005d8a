using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;

namespace RalneRa.ProjectSystem.Compilation
{
    public class CompilationProviderCS : ICompilationProvider
    {
        public string Language => LanguageNames.CSharp;

        public IEnumerable<string> GetAdditionalReferences() => Array.Empty<string>();

        public CompilationOptions GetCompilationOptions() => new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary);

        public ParseOptions GetParseOptions() => new CSharpParseOptions(Microsoft.CodeAnalysis.CSharp.LanguageVersion.Latest, DocumentationMode.Parse);
    }

    public class CompilationProviderVB : ICompilationProvider
    {
        public string Language => LanguageNames.VisualBasic;

        public IEnumerable<string> GetAdditionalReferences() => new[] { "Microsoft.VisualBasic.dll" };

        public CompilationOptions GetCompilationOptions() => new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary);

        public ParseOptions GetParseOptions() => new VisualBasicParseOptions(Microsoft.CodeAnalysis.VisualBasic.LanguageVersion.Latest, DocumentationMode.Parse);
    }
}
