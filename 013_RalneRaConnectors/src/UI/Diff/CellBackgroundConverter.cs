/*
 * Turns a grid cell's MergeOption into a translucent background brush, coloured by where the
 * chosen value came from, for one-way XAML bindings.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace RalneRa.Connectors.UI.Diff
{
    class CellBackgroundConverter : IValueConverter
    { 
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a MergeOption, including null, gets the faint red brush.
            MergeOption option = value as MergeOption;

            if (option == null)
            {
                return new SolidColorBrush(Colors.Red) {Opacity = 0.15};
            }

            switch (option.Origin)
            {
                case ChangeOrigin.Local:
                    return new SolidColorBrush(Colors.Green) { Opacity = 0.25 };
                case ChangeOrigin.Base:
                    return new SolidColorBrush(Colors.Gray) { Opacity = 0.15 };
                case ChangeOrigin.Remote:
                    return new SolidColorBrush(Colors.Yellow) { Opacity = 0.12 };
            }

            // Origins other than Local, Base and Remote get no tint.
            return new SolidColorBrush(Colors.Transparent);   
        }

        /// <summary>
        /// Converting back is refused, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
