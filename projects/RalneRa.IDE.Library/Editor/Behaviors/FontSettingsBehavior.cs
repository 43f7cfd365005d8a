using System.ComponentModel;
using System.Windows.Media;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>Shows the text in the font family and size of the editor settings.</summary>
    class FontSettingsBehavior(EditorSettings settings) : ICodeEditorBehavior
    {
        private CodeEditor codeEditor;

        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            settings.PropertyChanged += Settings_PropertyChanged;
            Settings_PropertyChanged(this, null);
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            codeEditor.avalonEditor.FontFamily = new FontFamily(settings.FontFamily);
            codeEditor.avalonEditor.FontSize = settings.FontSize;
        }

        public void Uninstall(CodeEditor codeEditor) => settings.PropertyChanged -= Settings_PropertyChanged;
    }
}
