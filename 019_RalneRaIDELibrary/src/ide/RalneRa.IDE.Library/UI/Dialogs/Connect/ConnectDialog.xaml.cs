/*
 * Hosts the settings window for one interactive script. The constructor wraps the script in a view
 * model chosen by its runtime type, registers that view model with the Jot tracker and binds it as
 * the data context. The property grid sends custom editors back to this window through Show, which
 * places the editor in a flyout and keeps its callback until the flyout's OK button runs it. The
 * main OK button accepts the edits, sets a true dialog result and persists the tracked state
 * before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.FileSystem;
using RalneRa.Logging;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Tools;
using RalneRa.UI.Dialogs.Connect.Nodes;
using RalneRa.UI.Dialogs.Connect.ScriptBuilders;
using Thingie.WPF.Controls.PropertiesEditor;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;

namespace RalneRa.UI.Dialogs.Connect
{
    public partial class ConnectDialog : Window, ICustomEditorHost
    {
        readonly Jot.Tracker jot;
        ScriptVM scriptVM;

        Action okAction;

        public ConnectDialog(Jot.Tracker jot, InteractiveScript script)
        {
            InitializeComponent();

            // Jot's Track applies previously stored values, so tracking before binding means the
            // view first reads the restored state.
            scriptVM = Map(script);
            jot.Track(scriptVM);
            this.DataContext = scriptVM;

            propGrid.CustomEditorHost = this;

            this.jot = jot;

            this.Title = $"Configure {script.GetFriendlyName()}";
        }

        ScriptVM Map(InteractiveScript script)
        {
            // Only the eight script types below are mapped; any other type, and null, falls to the
            // default and throws NotSupportedException.
            switch (script)
            {
                case CSScript csScript: return new ScriptVM(csScript);
                case SQLiteScript sqlScript: return new SQLiteScriptVM(sqlScript);
                case MsSQLScript msSqlScript: return new MsSQLScriptVM(msSqlScript);
                case PostgreSQLScript pgOptions: return new PostgreScriptVM(pgOptions);
                case MySQLScript mySqlOptions: return new MySQLScriptVM(mySqlOptions);
                case OracleScript oraScript: return new OracleScriptVM(oraScript);
                case SnowflakeSQLScript swfScript: return new SnowflakeSQLScriptVM(swfScript);
                case OdbcScript odbcScript: return new OdbcScriptVM(odbcScript);

                default: throw new NotSupportedException();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            scriptVM.Accept();
            this.DialogResult = true;
            this.jot.Persist(scriptVM);
            this.Close();
        }

        // Editors custom propiedad
        void flyoutOk_Click(object sender, RoutedEventArgs e)
        {
            flyout.IsOpen = false;
            // The flyout closes before the callback runs; if Show was never called, okAction is
            // null and nothing runs.
            okAction?.Invoke();
        }

        public void Show(string title, ICustomEditor editor, Action okAction)
        {
            this.flyout.Header = title;
            this.flyoutContent.Content = editor;
            this.flyout.IsOpen = true;
            // Each call replaces the earlier callback, so only the most recent editor's OK action
            // is kept.
            this.okAction = okAction;
        }
    }
}
