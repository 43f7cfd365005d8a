/*
 * WPF converter, usable inline in XAML as a markup extension, that shows an element only for a
 * query offering column selection or row filtering.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace RalneRa.Connectors.UI
{
    internal class TabsVisibilityConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed for null or non-QueryVM values, and for queries with no column nodes that
            // also cannot filter rows.
            if (!(value is QueryVM qt) || (qt.ColumnSelectNodes == null && qt.CanFilterRows == false))
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns itself so no separate resource instance is needed.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
