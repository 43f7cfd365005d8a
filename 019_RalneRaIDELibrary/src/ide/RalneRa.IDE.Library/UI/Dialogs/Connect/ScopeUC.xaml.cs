/*
 * Exposes a ScriptVM dependency property and, on each change, makes the new value the data context
 * of the inner root element instead of the control itself. The control's own DataContext therefore
 * stays inherited from its parent, so bindings set on the control still resolve against the
 * parent.
 */
using System.Windows;
using System.Windows.Controls;
using RalneRa.Tools;
using RalneRa.UI.Dialogs.Connect.Nodes;
using RalneRa.UI.Dialogs.Connect.ScriptBuilders;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Dialogs.Connect
{
    /// <summary>
    /// Interaction logic for ScopeUC.xaml
    /// </summary>
    public partial class ScopeUC : UserControl
    {
        public static readonly DependencyProperty ScriptDbVMProperty =
            DependencyProperty.Register("ScriptVM", typeof(ScriptVM), typeof(ScopeUC) , new PropertyMetadata(ScriptDbVMSet));

        public ScriptVM ScriptVM
        {
            get { return (ScriptVM)GetValue(ScriptDbVMProperty); }
            set { SetValue(ScriptDbVMProperty, value); }
        }

        static void ScriptDbVMSet(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            (target as ScopeUC).root.DataContext = args.NewValue as ScriptVM;
        }

        public ScopeUC()
        {
            InitializeComponent();
        }
    }
}
