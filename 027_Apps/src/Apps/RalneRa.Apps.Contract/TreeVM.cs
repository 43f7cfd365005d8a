/*
 * Base view model for a dialog that shows nodes. Subclasses supply the title, the nodes and the
 * accept logic. The OK command runs Accept and then raises RequestClose with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Thingie.WPF;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.Apps.Contract
{
    public abstract class TreeVM : ChangeNotifierBase, IPromptVM
    {
        private ICommand? okCommand;
        private string? text;

        public event EventHandler<CloseDialogRequestEventArgs>? RequestClose;

        public abstract string Title { get; }

        public abstract IEnumerable<NodeVM> Nodes { get; }

        public string? SubText 
        { 
            get { return text; }
            // Only subclasses can set this, and each set raises change notification so bound views
            // refresh.
            protected set
            {
                text = value;
                OnPropertyChanged(nameof(SubText));
            }
        }

        protected abstract void Accept();
        protected abstract bool CanAccept();

        public ICommand OkCommand
        {
            // The command is built once on first access. CanAccept is passed as its can-execute
            // check. Accept runs before the close request, so its work is done before the dialog
            // closes.
            get { return okCommand ?? (okCommand = new RelayCommand(_ => { Accept(); RequestClose?.Invoke(this, new CloseDialogRequestEventArgs(true)); }, _ => CanAccept())); }
        }
    }
}
