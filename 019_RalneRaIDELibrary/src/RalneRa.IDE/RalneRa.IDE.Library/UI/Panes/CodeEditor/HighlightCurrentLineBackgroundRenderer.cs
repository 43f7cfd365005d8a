/*
 * Outlines the line that holds the caret with a faint one-pixel rectangle, drawn in the caret
 * layer whenever the text view renders its background.
 */
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace RalneRa.UI.Panes.CodeEditor
{
	/// <summary>
	/// This class highlights the current line with a border.
	/// </summary>
	public class HighlightCurrentLineBackgroundRenderer : IBackgroundRenderer
	{
		private readonly TextEditor _editor;

		public HighlightCurrentLineBackgroundRenderer(TextEditor editor)
		{
			_editor = editor;
		}

		public KnownLayer Layer
		{
			get { return KnownLayer.Caret; }
		}

		public void Draw(TextView textView, DrawingContext drawingContext)
		{
			if (_editor.Document == null)
				return;

			// Visual lines must exist before segment rectangles can be computed. Each rectangle
			// found is widened to the full view width and shifted by the horizontal scroll offset,
			// and nothing is drawn while the view has no width.
			textView.EnsureVisualLines();
			DocumentLine currentLine = _editor.Document.GetLineByOffset(_editor.CaretOffset);
			foreach (Rect r in BackgroundGeometryBuilder.GetRectsForSegment(textView, currentLine, false))
			{
				if (textView.ActualWidth > 0)
				{
					drawingContext.DrawRectangle(null, new Pen(new SolidColorBrush(Color.FromArgb((byte) 30, 0, 0, 0)), 1),
						new Rect(new Point(r.Location.X + textView.ScrollOffset.X, r.Location.Y), new Size(textView.ActualWidth, r.Height)));
				}
			}
		}
	}
}
