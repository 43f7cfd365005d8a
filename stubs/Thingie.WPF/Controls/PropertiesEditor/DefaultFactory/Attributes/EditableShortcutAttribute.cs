// Stand-in for the Thingie.WPF library (not served here): a ShortcutGesture property shown in the properties editor.
namespace Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes
{
    public class EditableShortcutAttribute : EditableAttribute
    {
    }
}
