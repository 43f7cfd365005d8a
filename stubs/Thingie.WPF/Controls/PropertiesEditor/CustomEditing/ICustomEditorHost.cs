// Stand-in for the Thingie.WPF library (not served here): shows a custom editor and runs okAction when it is accepted.
using System;

namespace Thingie.WPF.Controls.PropertiesEditor.CustomEditing
{
    public interface ICustomEditorHost
    {
        void Show(string title, ICustomEditor editor, Action okAction);
    }
}
