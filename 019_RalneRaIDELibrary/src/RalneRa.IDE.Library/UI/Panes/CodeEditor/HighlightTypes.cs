/*
 * Defines the fixed set of highlight styles used for editor text markers. Each pairs a background
 * color with marker types, while the symbol kinds use a transparent background with a foreground
 * color instead.
 */
using System.Windows.Media;
using ICSharpCode.SharpDevelop.Editor;

namespace RalneRa.UI.Panes.CodeEditor
{
	public class HighlightType
	{
		public Color Color { get; private set; }
		public TextMarkerTypes MarkerTypes { get; private set; }
		/// <summary>
		/// Settable within the assembly; because each style is one shared static instance, a change
		/// affects every use of it.
		/// </summary>
		public Color? ForegroundColor { get; internal set; }

		private HighlightType(Color color, Color? foregroundColor, TextMarkerTypes markerTypes)
		{
			Color = color;
			MarkerTypes = markerTypes;
			ForegroundColor = foregroundColor;
		}

		public static readonly HighlightType SameReference = new HighlightType(Color.FromRgb(225, 230, 210), null, TextMarkerTypes.Highlight);
		/// <summary>
		/// Error and Warning draw squiggly underlines and also mark their line in the scroll bar;
		/// the other styles only highlight.
		/// </summary>
		public static readonly HighlightType Error = new HighlightType(Colors.Red, null, TextMarkerTypes.SquigglyUnderline | TextMarkerTypes.LineInScrollBar);
		public static readonly HighlightType Warning = new HighlightType(Color.FromRgb(120, 172, 101), null, TextMarkerTypes.SquigglyUnderline | TextMarkerTypes.LineInScrollBar);
		public static readonly HighlightType Bracket = new HighlightType(Color.FromRgb(165, 245, 165), null, TextMarkerTypes.Highlight);
		public static readonly HighlightType Search = new HighlightType(Color.FromRgb(255, 192, 80), null, TextMarkerTypes.Highlight);
		/// <summary>
		/// Class through Local leave the background transparent and color only the text.
		/// </summary>
		public static readonly HighlightType Class = new HighlightType(Colors.Transparent, Color.FromRgb(72, 130, 177), TextMarkerTypes.Highlight);
		public static readonly HighlightType Method = new HighlightType(Colors.Transparent, Color.FromRgb(128, 93, 7), TextMarkerTypes.Highlight);
		public static readonly HighlightType Namespace = new HighlightType(Colors.Transparent, Colors.DarkOliveGreen, TextMarkerTypes.Highlight);
		public static readonly HighlightType Parameter = new HighlightType(Colors.Transparent, Colors.SlateBlue, TextMarkerTypes.Highlight);
		public static readonly HighlightType Local = new HighlightType(Colors.Transparent, Colors.SeaGreen, TextMarkerTypes.Highlight);
		/// <summary>
		/// Both frame styles use partial alpha so the text stays visible under them.
		/// </summary>
		public static readonly HighlightType ActiveFrame = new HighlightType(Color.FromArgb(112, 255, 255, 0), null, TextMarkerTypes.Highlight);
		public static readonly HighlightType CallingFrame = new HighlightType(Color.FromArgb(64, 0, 255, 0), null, TextMarkerTypes.Highlight);

	}
}
