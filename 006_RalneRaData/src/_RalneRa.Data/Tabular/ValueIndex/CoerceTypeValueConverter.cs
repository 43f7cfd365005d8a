/*
 * Moves values of a mapped column between two types with a pair of ConcreteTypeConverter
 * instances. Convert produces DestinationType and ConvertBack produces OriginalType. Both
 * converters are built once in the constructor and reused on every call.
 */
using System;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public class CoerceTypeValueConverter : IMappedColumnValueConverter
    {
        readonly ConcreteTypeConverter reverseTypeConverter;
        readonly ConcreteTypeConverter typeConverter;

        public CoerceTypeValueConverter(Type originalType, Type destinationType)
        {
            OriginalType = originalType;
            DestinationType = destinationType;
            
            // Each converter is named after the type it produces, not the direction it runs in.
            typeConverter = new ConcreteTypeConverter(destinationType);
            reverseTypeConverter = new ConcreteTypeConverter(originalType);
        }

        public Type OriginalType { get; }

        public Type DestinationType { get; }

        public object Convert(object value)
        {
            return typeConverter.ConvertValue(value);
        }

        public object ConvertBack(object value)
        {
            return reverseTypeConverter.ConvertValue(value);
        }
    }
}
