// Stand-in for the Thingie.WPF library (not served here): a separator line among context commands.
namespace Thingie.WPF.Controls.ObjectExplorer
{
    public class SeparatorMenuItem : ContextCommand
    {
        public override bool CanExecute(object parameter) => false;
    }
}
