/*
 * Sets up syntax colouring and automatic indentation for a code editor, based on the open
 * document. The highlighting definition is read from an embedded XSHD resource whose name is built
 * from the document's highlighter name, while the indentation strategy comes directly from the
 * document. Each step sits in its own try block, so a failure in one still leaves the other
 * applied.
 */
using RalneRa.UI.Panes.CodeEditor;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Indentation.CSharp;
using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Highlighting;
using System.IO;
using System.Xml;
using System.Reflection;
using RalneRa.ProjectSystem;
using ICSharpCode.AvalonEdit.Rendering;
using RalneRa.Services;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    class SyntaxHighlightingBehavior : ICodeEditorBehavior
    {
        public void Install(CodeEditor codeEditor)
        {
            try
            {
                var resName = $"RalneRa.IDE.Library.UI.Panes.CodeEditor.SyntaxHighlightDefinitions.{codeEditor.Document.GetHighlighterName()}.xshd";
                Stream resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
                // A missing resource yields null, which leaves the editor's existing highlighting
                // unchanged.
                if (resStream != null)
                {
                    using (XmlReader reader = new XmlTextReader(resStream))
                    {
                        codeEditor.avalonEditor.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    }
                }
            }
            catch { }
            try
            {
                IIndentationStrategy indentStrategy =
                    codeEditor.Document.GetIndentStrategy();
                codeEditor.avalonEditor.TextArea.IndentationStrategy = indentStrategy;
            }
            catch { }
        }

        public void Uninstall(CodeEditor codeEditor)
        {

        }
    }
}
