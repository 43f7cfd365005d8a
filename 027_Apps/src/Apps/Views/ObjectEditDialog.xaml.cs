/*
 * A WPF dialog whose data context wraps a prompt view model. The OK command is enabled according
 * to the target's CanClose. When OK runs, the target's OnClosing decides whether the window sets
 * DialogResult to true and closes.
 */
namespace RalneRa.Apps.Views
{
    using RalneRa.Apps.Contract;
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Thingie.WPF;

    public partial class ObjectEditDialog : Window
    {
        public ObjectEditDialog(IPromptVM2 promptVM)
        {
            InitializeComponent();

            // The close logic is passed in as an action, so the view model can end the dialog
            // without a reference to the window.
            this.DataContext = new ObjectEditDialogVM(promptVM, () => {
                this.DialogResult = true;
                this.Close();
            });
        }

        internal class ObjectEditDialogVM
        {
            private readonly Action closeAction;

            public ObjectEditDialogVM(IPromptVM2 promptTarget, Action closeAction)
            {
                this.Target = promptTarget;
                this.closeAction = closeAction;
                // Both the OK action and its availability come from the target, so this class
                // holds no rules of its own.
                this.OkCommand = new RelayCommand(_ => this.Ok(), _ => this.CanClose());
            }

            public IPromptVM2 Target { get; }

            public ICommand OkCommand { get; }

            public bool CanClose() => this.Target.CanClose();

            public void Ok()
            {
                // A false return keeps the dialog open, leaving the target free to veto closing.
                if (this.Target.OnClosing())
                {
                    this.closeAction.Invoke();
                }
            }
        }
    }
}
