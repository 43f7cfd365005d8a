/*
 * Paints a translucent band behind each editor line that has an error in the CodeFile, tinted by
 * whether the error is compile-time or not. It repaints the background layer whenever the file's
 * Errors property changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Rendering;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor
{
	public class HighlightErrorLineBackgroundRenderer : IBackgroundRenderer
	{
		readonly CodeEditor _editor;
		readonly CodeFile codeFile;


		public HighlightErrorLineBackgroundRenderer(CodeEditor codeEditor)
		{
			_editor = codeEditor;

			codeFile = _editor.Document as CodeFile;
			if (codeFile != null)
			{
				codeFile.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == nameof(codeFile.Errors))
					{
						Update();
					}
				};
			}
		}

		void Update()
		{
			// Queued on the editor's dispatcher so the invalidation runs on the UI thread,
			// whichever thread raised the change.
			_editor.Dispatcher.BeginInvoke(new Action(() =>
			{
				_editor.avalonEditor.TextArea.TextView.InvalidateLayer(Layer);
			}));
		}

		public KnownLayer Layer => KnownLayer.Background;
		public void Draw(TextView textView, DrawingContext drawingContext)
		{
			if (codeFile == null)
			{
				return;
			}

			try
			{
				// Only the first error per line is kept, so that error alone picks the line's
				// color.
				var errors = codeFile.Errors.GroupBy(g => g.Line).Select(x => x.First());
				foreach (var codeFileErrorInfo in errors)
				{
					var color = codeFileErrorInfo.IsCompileTime
						? Color.FromArgb(30, 220, 0, 0)
						: Color.FromArgb(30, 220, 220, 0); // Exceptions

					textView.EnsureVisualLines();

					var line = textView.Document.GetLineByNumber(codeFileErrorInfo.Line + 1);
					foreach (Rect rect in BackgroundGeometryBuilder.GetRectsForSegment(textView, line))
					{
						if (textView.ActualWidth > 0)
						{
							drawingContext.DrawRectangle(
								new SolidColorBrush(color),
								new Pen(new SolidColorBrush(Color.FromArgb(90, 220, 0, 0)), 1),
								new Rect(new Point(rect.Location.X + textView.ScrollOffset.X, rect.Location.Y), new Size(textView.ActualWidth, rect.Height))
							);  
						}
					}
				}
			}
			catch (Exception)
			{
				// Ignored
			}
		}
	}
}
