// Stand-in for the Thingie.WPF library (not served here): a command of a node's context menu, with optional submenu.
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Thingie.WPF.Controls.ObjectExplorer
{
    public abstract class ContextCommand : ChangeNotifierBase, ICommand
    {
        public virtual string Text => null;

        public virtual object Image => null;

        public ObservableCollection<ContextCommand> SubmenuCommands { get; } = new ObservableCollection<ContextCommand>();

        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter) => true;

        public virtual void Execute(object parameter)
        {
        }

        protected void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
