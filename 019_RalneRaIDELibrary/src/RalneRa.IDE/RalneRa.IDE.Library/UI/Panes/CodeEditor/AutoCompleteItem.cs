/*
 * Wraps a completion option for the AvalonEdit completion list. It takes the display text and
 * description from the option, and maps the option's symbol type to an icon that is looked up once
 * and then cached.
 */
using System.Linq;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using JetBrains.Annotations;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor
{
	public sealed class AutoCompleteItem : ICompletionData
	{
		public ICompletionOption Alternative { get; private set; }

		public AutoCompleteItem([NotNull] ICompletionOption alternative)
		{
			Alternative = alternative;
		}

		public void Complete(ICSharpCode.AvalonEdit.Editing.TextArea textArea, ISegment completionSegment, System.EventArgs insertionRequestEventArgs)
		{
			var origCaret = textArea.Caret.Offset;
			var delta = 0;
			// Edits are applied from the highest position down, so each replacement leaves the
			// earlier offsets valid. Only edits that start before the caret move it: with the
			// caret at 10, replacing 2 characters at 4 with 5 characters gives a delta of 3 and a
			// caret at 13.
			foreach (var change in Alternative.Changes.OrderByDescending(x => x.Position))
			{
				if (change.Position < origCaret)
				{
					delta += change.NewText.Length - change.Length;
				}
				textArea.Document.Replace(change.Position, change.Length, change.NewText);
			}

			textArea.Caret.Offset = origCaret + delta;
		}

		public object Content => Alternative.DisplayText;

		public object Description
		{
			get { return Alternative.Description; }
		}

		private ImageSource _imageSource;
		
		public ImageSource Image
		{
			get { return _imageSource ?? (_imageSource = SymbolTypeToIconMapper.GetImageSource(Alternative.Type)); }
		}

		public double Priority => 1;

		public string Text
		{
			get { return Alternative.DisplayText; }
		}
	}
}
