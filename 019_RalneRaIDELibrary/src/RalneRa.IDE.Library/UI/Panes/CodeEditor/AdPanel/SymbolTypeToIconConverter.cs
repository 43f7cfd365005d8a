/*
 * One-way WPF binding converter that passes a bound SymbolType to
 * SymbolTypeToIconMapper.GetImageSource, and doubles as a markup extension so XAML can create it
 * inline.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor
{
	class SymbolTypeToIconConverter
		: MarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a boxed SymbolType; null or any other type makes the unboxing cast
			// throw.
			return SymbolTypeToIconMapper.GetImageSource((SymbolType)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// Returning this instance lets a binding name the converter inline in XAML without a
			// resource entry.
			return this;
		}
	}
}
