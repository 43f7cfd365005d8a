// Stand-in for AvalonEdit (not served here): a syntax highlighting definition read from an .xshd file, applied by a
// line transformer that colours each visible line with the definition's matches in the whole document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public sealed class HighlightingManager
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }

    internal sealed class HighlightingDefinition : IHighlightingDefinition
    {
        private readonly Regex regex;
        private readonly IList<Brush> brushes;
        private string matchedText;
        private List<(int Start, int End, Brush Brush)> matches;

        // Each rule is a pattern with its colour; at any position the earliest rule that matches wins.
        public HighlightingDefinition(string name, IList<(string Pattern, Brush Brush)> rules, bool ignoreCase)
        {
            Name = name;
            brushes = rules.Select(r => r.Brush).ToList();
            var pattern = string.Join("|", rules.Select((r, i) => $"(?<r{i}>{r.Pattern})"));
            regex = new Regex(pattern.Length == 0 ? "(?!)" : pattern, RegexOptions.Multiline | (ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None));
        }

        public string Name { get; }

        internal IEnumerable<(int Start, int End, Brush Brush)> GetMatches(string text)
        {
            if (!ReferenceEquals(text, matchedText))
            {
                matches = regex.Matches(text).Cast<Match>().Where(m => m.Length > 0)
                    .Select(m => (m.Index, m.Index + m.Length, brushes[Enumerable.Range(0, brushes.Count).First(i => m.Groups["r" + i].Success)]))
                    .ToList();
                matchedText = text;
            }
            return matches;
        }
    }

    internal sealed class HighlightingColorizer : ColorizingTransformer
    {
        private readonly HighlightingDefinition definition;

        public HighlightingColorizer(HighlightingDefinition definition)
        {
            this.definition = definition;
        }

        protected override void Colorize(ITextRunConstructionContext context)
        {
            var line = context.VisualLine.FirstDocumentLine;
            foreach (var (start, end, brush) in definition.GetMatches(context.Document.Text))
                if (brush != null && start < line.EndOffset && end > line.Offset)
                    ChangeVisualElements(Math.Max(start, line.Offset) - line.Offset, Math.Min(end, line.EndOffset) - line.Offset,
                        element => element.TextRunProperties.SetForegroundBrush(brush));
        }
    }
}
