using System;

namespace RalneRa.Data
{
    /// <summary>
    /// Object that can translate values from one type to another. 
    /// Used to wrap columns as shallow/nested objects.
    /// </summary>
    public interface IMappedColumnValueConverter
    {
        Type OriginalType { get; }
        Type DestinationType { get; }
        object Convert(object value);
        object ConvertBack(object value);
    }
}
