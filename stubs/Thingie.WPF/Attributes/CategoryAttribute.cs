// Stand-in for the Thingie.WPF library (not served here): the group a property is shown under in the properties editor.
using System;

namespace Thingie.WPF.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }
}
