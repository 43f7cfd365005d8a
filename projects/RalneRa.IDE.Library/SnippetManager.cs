using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Services
{
    /// <summary>A code template that the editor expands from its shortcut; $name$ marks a parameter, $end$ the caret.</summary>
    public class QSSnippet(string language, string shortcut, string codeTemplate, params QSSnippet.Parameter[] parameters)
    {
        public class Parameter(string id, string value)
        {
            public string Id { get; } = id;
            public string Value { get; } = value;
        }

        public string Language { get; } = language;
        public string Shortcut { get; } = shortcut;
        public string CodeTemplate { get; } = codeTemplate;
        public IEnumerable<Parameter> Parameters { get; } = parameters;
    }

    /// <summary>The snippets the editor offers, by the languages of the document.</summary>
    public class SnippetManager
    {
        private readonly List<QSSnippet> snippets = new List<QSSnippet>
        {
            new QSSnippet("sql", "sel", "SELECT $columns$ FROM $table$$end$", new QSSnippet.Parameter("columns", "*"), new QSSnippet.Parameter("table", "table")),
            new QSSnippet("sql", "ins", "INSERT INTO $table$ ($columns$) VALUES ($values$)$end$", new QSSnippet.Parameter("table", "table"), new QSSnippet.Parameter("columns", "columns"), new QSSnippet.Parameter("values", "values")),
            new QSSnippet("csharp", "for", "for (int $i$ = 0; $i$ < $length$; $i$++)\r\n{\r\n\t$end$\r\n}", new QSSnippet.Parameter("i", "i"), new QSSnippet.Parameter("length", "length")),
            new QSSnippet("csharp", "prop", "public $type$ $name$ { get; set; }$end$", new QSSnippet.Parameter("type", "int"), new QSSnippet.Parameter("name", "MyProperty")),
        };

        public IEnumerable<QSSnippet> GetExpandSnippets(IEnumerable<string> languages) => snippets.Where(s => languages.Contains(s.Language));

        public QSSnippet GetExpandSnippet(string shortcut, IEnumerable<string> languages) => GetExpandSnippets(languages).FirstOrDefault(s => s.Shortcut == shortcut);
    }
}
