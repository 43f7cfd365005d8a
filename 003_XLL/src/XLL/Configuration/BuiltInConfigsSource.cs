/*
 * Supplies a single built-in configuration page: a properties editor bound to
 * ExcelGeneralSettings, whose edits are saved through the editor's Commit.
 */
using System.Collections.Generic;
using Thingie.WPF.Controls.PropertiesEditor;

namespace RalneRa.XLL.Configuration
{
    class BuiltInConfigsSource : IConfigsSource
    {
        private readonly ExcelGeneralSettings excelGeneralSettings;

        public BuiltInConfigsSource(ExcelGeneralSettings excelGeneralSettings)
        {
            this.excelGeneralSettings = excelGeneralSettings;
        }

        public IEnumerable<ICustomControlConfigVM> GetConfigs()
        {
            // Because this is an iterator, each enumeration creates a new editor, and with
            // AutoCommit off the edits reach the settings only when Save calls Commit.
            var ui = new PropertiesEditorUC()
            {
                Target = this.excelGeneralSettings,
                AutoCommit = false
            };

            yield return new ManualControlConfigVM("Excel general settings", ui, () => ui.Commit());
        }
    }
}
