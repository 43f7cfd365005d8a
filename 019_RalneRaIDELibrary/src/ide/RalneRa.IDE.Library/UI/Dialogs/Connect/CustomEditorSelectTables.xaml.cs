/*
 * Presents the table picker as a custom editor whose data context is its view model, with Value
 * converting to and from a tables filter through that view model.
 */
using System.Windows;
using System.Windows.Controls;
using RalneRa.UI.Dialogs.Connect.Nodes;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory;

namespace RalneRa.UI.Dialogs.Connect
{
    /// <summary>
    /// Interaction logic for CustomEditorSelectTables.xaml
    /// </summary>
    public partial class CustomEditorSelectTables : UserControl, ICustomEditor
    {
        readonly CustomEditorSelectTablesVM vm;

        public object Value
        {
            get => vm.GetFilter();
            // A value that is not a TablesFilter reaches SetFilter as null.
            set => vm.SetFilter(value as Data.TablesFilter);
        }

        public CustomEditorSelectTables(CustomEditorSelectTablesVM vm)
        {
            InitializeComponent();

            this.DataContext = this.vm = vm;
        }
    }
}
