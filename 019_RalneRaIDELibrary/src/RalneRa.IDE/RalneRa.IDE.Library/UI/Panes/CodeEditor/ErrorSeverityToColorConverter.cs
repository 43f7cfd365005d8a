/*
 * Maps an ErrorSeverity to a brush for binding: Warning gives dark orange, Error gives red and any
 * other value gives dark gray. It converts one way only and throws NotSupportedException on
 * convert back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor
{
	public class ErrorSeverityToColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var e = (ErrorSeverity)value;
			Brush v = Brushes.DarkGray;
			if (e == ErrorSeverity.Warning)
				v = Brushes.DarkOrange;
			if (e == ErrorSeverity.Error)
				v = Brushes.Red;
			return v;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
