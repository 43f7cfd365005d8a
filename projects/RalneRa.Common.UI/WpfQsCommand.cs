using System;
using System.Windows.Input;

namespace RalneRa.Common.UI
{
    public class WpfQsCommand : ICommand
    {
        private readonly IRalneRaCommand command;

        public WpfQsCommand(IRalneRaCommand command)
        {
            this.command = command;
            command.Changed += (s, e) => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public string Text => command.Text;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => command.CanExecute();

        public void Execute(object parameter) => command.ExecuteAsync();
    }
}
