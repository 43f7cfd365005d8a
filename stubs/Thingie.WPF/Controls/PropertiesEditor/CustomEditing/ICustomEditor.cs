// Stand-in for the Thingie.WPF library (not served here): an editor of one value shown by an ICustomEditorHost.
namespace Thingie.WPF.Controls.PropertiesEditor.CustomEditing
{
    public interface ICustomEditor
    {
        object Value { get; set; }
    }
}
