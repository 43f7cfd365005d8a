// Stand-in for the Thingie.WPF library (not served here): marks a property shown in the properties editor;
// When names a bool property of the same object that enables the editor.
using System;

namespace Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class EditableAttribute : Attribute
    {
        public string When { get; set; }
    }
}
