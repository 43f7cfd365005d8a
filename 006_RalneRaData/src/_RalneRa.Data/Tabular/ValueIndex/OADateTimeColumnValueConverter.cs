using System;

namespace RalneRa.Data
{
    /// <summary>
    /// Maps double OLE Automation dates to DateTime. ConvertBack throws for anything that is not a
    /// DateTime.
    /// </summary>
    public class OADateTimeColumnValueConverter : IMappedColumnValueConverter
    {
        public Type OriginalType => typeof(double);

        public Type DestinationType => typeof(DateTime);

        public object Convert(object value)
        {
            return DateTime.FromOADate(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value)
        {
            return ((DateTime) value).ToOADate();
        }
    }
}
