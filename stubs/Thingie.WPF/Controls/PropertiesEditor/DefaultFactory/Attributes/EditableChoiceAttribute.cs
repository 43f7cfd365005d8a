// Stand-in for the Thingie.WPF library (not served here): a property edited by picking from the values of another property.
namespace Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes
{
    public class EditableChoiceAttribute : EditableAttribute
    {
        public EditableChoiceAttribute(string choicesProperty)
        {
            ChoicesProperty = choicesProperty;
        }

        public string ChoicesProperty { get; }
    }
}
