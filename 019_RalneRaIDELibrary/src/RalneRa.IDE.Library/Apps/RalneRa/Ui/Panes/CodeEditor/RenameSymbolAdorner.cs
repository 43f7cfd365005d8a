/*
 * Hosts a RenameSymbolPanel as the only visual child of an adorner drawn over an AvalonEdit
 * TextEditor, arranging the panel across the editor's full size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;

namespace RalneRa.UI.Panes.CodeEditor
{
	class RenameSymbolAdorner : Adorner
	{
		private readonly RenameSymbolPanel panel;

		public RenameSymbolAdorner(TextEditor textEditor, RenameSymbolPanel panel) : base(textEditor)
		{
			this.panel = panel;
			AddVisualChild(panel);
		}

		protected override int VisualChildrenCount => 1;

		protected override Visual GetVisualChild(int index)
		{
			if (index != 0)
			{
				throw new ArgumentOutOfRangeException();
			}
			return panel;
		}

		/// <summary>
		/// The panel gets the whole adorned area, and the size reported back is whatever the panel
		/// actually took.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			panel.Arrange(new Rect(new Point(0, 0), finalSize));
			return new Size(panel.ActualWidth, panel.ActualHeight);
		}

		public void Remove()
		{
			RemoveVisualChild(panel);
		}
	}
}
