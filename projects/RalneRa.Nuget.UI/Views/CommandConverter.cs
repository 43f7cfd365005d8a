using System;
using System.Globalization;
using System.Windows.Data;
using RalneRa.Common.UI;

namespace RalneRa.Nuget.UI;

public class CommandConverter : IValueConverter
{
	public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value is IRalneRaCommand command ? new WpfQsCommand(command) : null;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
