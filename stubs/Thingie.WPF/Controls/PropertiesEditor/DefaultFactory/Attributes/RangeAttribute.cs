// Stand-in for the Thingie.WPF library (not served here): the allowed range of a numeric property in the properties editor.
using System;

namespace Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(double minimum, double maximum, bool includeMinimum, bool includeMaximum)
        {
            Minimum = minimum;
            Maximum = maximum;
            IncludeMinimum = includeMinimum;
            IncludeMaximum = includeMaximum;
        }

        public double Minimum { get; }
        public double Maximum { get; }
        public bool IncludeMinimum { get; }
        public bool IncludeMaximum { get; }

        public bool IsInRange(double value)
        {
            return (IncludeMinimum ? value >= Minimum : value > Minimum) && (IncludeMaximum ? value <= Maximum : value < Maximum);
        }
    }
}
