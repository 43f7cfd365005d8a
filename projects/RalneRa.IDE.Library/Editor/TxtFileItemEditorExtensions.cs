using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Indentation.CSharp;
using RalneRa.ProjectSystem;

namespace RalneRa.Services
{
    /// <summary>What the editor takes from a file's extension: its syntax definition, indentation and snippet languages.</summary>
    public static class TxtFileItemEditorExtensions
    {
        private static readonly string[] CSharpExtensions = { "cs", "csi", "dcx" };
        private static readonly string[] SqlExtensions = { "sqi", "mss", "pgs", "mys", "orc", "odbs", "snfl" };

        /// <summary>The name of the embedded .xshd definition (SyntaxHighlightDefinitions folder) for the file.</summary>
        public static string GetHighlighterName(this TxtFileItem file)
        {
            var extension = Path.GetExtension(file.Path).TrimStart('.').ToLowerInvariant();
            if (CSharpExtensions.Contains(extension))
                return "CSharp";
            if (SqlExtensions.Contains(extension))
                return "SQL";
            return extension == "vb" ? "VB" : extension == "config" ? "JSON" : extension;
        }

        public static IIndentationStrategy GetIndentStrategy(this TxtFileItem file) =>
            file.GetHighlighterName() == "CSharp" ? new CSharpIndentationStrategy() : new DefaultIndentationStrategy();

        /// <summary>The languages of the snippets offered in the file (see SnippetManager).</summary>
        public static IEnumerable<string> GetSnippetLanguages(this TxtFileItem file) =>
            file.GetHighlighterName() switch { "CSharp" => new[] { "csharp" }, "SQL" => new[] { "sql" }, _ => new string[0] };
    }
}
