/*
 * Contract for converting column values between raw form and a destination type.
 */
using System;

namespace RalneRa.Data
{
    public interface IColumnValueConverter
    {
        Type DestinationType { get; }

        object FromRaw(object value);

        object ToRaw(object value);
    }
}
