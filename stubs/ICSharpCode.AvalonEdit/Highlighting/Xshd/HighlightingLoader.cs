// Stand-in for AvalonEdit (not served here): reads an .xshd syntax definition. Understood: the definition's name, its
// named Colors (foreground), and the main RuleSet (ignoreCase) with its Keywords (Word), Spans (begin/end as attributes
// or Begin/End elements, multiline) and Rules (a regular expression), each coloured by a named colour or its own foreground.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            var root = XDocument.Load(reader).Root;
            var colors = root.Elements().Where(e => e.Name.LocalName == "Color")
                .ToDictionary(e => (string)e.Attribute("name"), ReadBrush);
            var ruleSet = root.Elements().Where(e => e.Name.LocalName == "RuleSet")
                .OrderBy(e => e.Attribute("name") == null ? 0 : 1).FirstOrDefault();
            var rules = new List<(string, Brush)>();
            foreach (var element in ruleSet?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var color = (string)element.Attribute("color");
                var brush = color != null && colors.TryGetValue(color, out var named) ? named : ReadBrush(element);
                switch (element.Name.LocalName)
                {
                    case "Keywords":
                        var words = element.Elements().Where(e => e.Name.LocalName == "Word").Select(e => Regex.Escape(e.Value.Trim()));
                        rules.Add(($@"\b(?:{string.Join("|", words)})\b", brush));
                        break;
                    case "Span":
                        var begin = (string)element.Attribute("begin") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "Begin")?.Value;
                        var end = (string)element.Attribute("end") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "End")?.Value;
                        bool multiline = (string)element.Attribute("multiline") == "true";
                        rules.Add((end == null ? $"(?:{begin}).*" : $@"(?:{begin}){(multiline ? @"[\s\S]*?" : ".*?")}(?:{end}|{(multiline ? @"\z" : "$")})", brush));
                        break;
                    case "Rule":
                        rules.Add((element.Value.Trim(), brush));
                        break;
                }
            }
            return new HighlightingDefinition((string)root.Attribute("name"), rules, (string)ruleSet?.Attribute("ignoreCase") == "true");
        }

        private static Brush ReadBrush(XElement element)
        {
            var foreground = (string)element.Attribute("foreground");
            return foreground == null ? null : (Brush)new BrushConverter().ConvertFromInvariantString(foreground);
        }
    }
}
