// Stand-in for AvalonEdit (not served here): transformers that change the elements of each visible line.
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public interface IVisualLineTransformer
    {
        void Transform(ITextRunConstructionContext context, IList<VisualLineElement> elements);
    }

    public interface ITextRunConstructionContext
    {
        TextDocument Document { get; }
        VisualLine VisualLine { get; }
    }

    internal sealed class TextRunConstructionContext : ITextRunConstructionContext
    {
        public TextRunConstructionContext(TextDocument document, VisualLine visualLine)
        {
            Document = document;
            VisualLine = visualLine;
        }

        public TextDocument Document { get; }
        public VisualLine VisualLine { get; }
    }

    public abstract class ColorizingTransformer : IVisualLineTransformer
    {
        private IList<VisualLineElement> elements;

        public void Transform(ITextRunConstructionContext context, IList<VisualLineElement> elements)
        {
            this.elements = elements;
            try
            {
                Colorize(context);
            }
            finally
            {
                this.elements = null;
            }
        }

        protected abstract void Colorize(ITextRunConstructionContext context);

        protected void ChangeVisualElements(int visualStartColumn, int visualEndColumn, Action<VisualLineElement> action)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                var element = elements[i];
                if (element.VisualColumn >= visualEndColumn)
                    break;
                if (element.VisualColumn + element.VisualLength <= visualStartColumn)
                    continue;
                if (element.VisualColumn < visualStartColumn)
                {
                    elements.Insert(i + 1, element.Split(visualStartColumn));
                    continue;
                }
                if (element.VisualColumn + element.VisualLength > visualEndColumn)
                    elements.Insert(i + 1, element.Split(visualEndColumn));
                action(element);
            }
        }
    }
}
