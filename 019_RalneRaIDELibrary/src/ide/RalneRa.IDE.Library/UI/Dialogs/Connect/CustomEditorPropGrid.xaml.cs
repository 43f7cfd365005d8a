/*
 * Shows a property-grid editor bound to a wrapped custom editor and forwards every Value read and
 * write to it, so the control keeps no value of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;

namespace RalneRa.UI.Dialogs.Connect
{
    /// <summary>
    /// Interaction logic for CustomEditorPropGrid.xaml
    /// </summary>
    public partial class CustomEditorPropGrid : UserControl, ICustomEditor
    {
        readonly ICustomEditor vm;

        public object Value { get => vm.Value; set => vm.Value = value; }

        public CustomEditorPropGrid(ICustomEditor vm)
        {
            InitializeComponent();

            this.DataContext = vm;
            this.vm = vm;
        }
    }
}
