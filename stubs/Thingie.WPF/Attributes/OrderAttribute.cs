// Stand-in for the Thingie.WPF library (not served here): the position of a property in the properties editor.
using System;

namespace Thingie.WPF.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OrderAttribute : Attribute
    {
        public OrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}
