/*
 * Asks the user for an API key in a dialog that the dialog service shows for the given XAML file
 * name. Its view model's OK command is enabled, and acts, only while the validator accepts the
 * typed key. A confirmed dialog yields the key; any other outcome throws
 * OperationCanceledException.
 */
namespace RalneRa.Apps.Http
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using RalneRa.Apps.Contract;

    public class XamlApiKeyPrompter : IArgPrompter<string>
    {
        private readonly IDialogServiceExt dialogService;
        private readonly string xamlFileName;
        private readonly Func<string,bool> validator;

        public XamlApiKeyPrompter(IDialogServiceExt dialogService, string xamlFileName, Func<string,bool> validator)
        {
            this.dialogService = dialogService;
            this.xamlFileName = xamlFileName;
            this.validator = validator;
        }

        public Task<string> PromptForArgAsync()
        {
            var vm = new ApiKeyVM(this.validator);
            // The empty callback leaves the dialog as shown. The result is read right after this
            // call and compared with true.
            var result = this.dialogService.ShowWindowDialog(this.xamlFileName, vm, d => { });
            // A false or null result throws instead of returning a key, which ends the prompting
            // loop in HttpRequestManager before any key is saved.
            return result == true ? Task.FromResult(vm.ApiKey) : throw new OperationCanceledException();
        }

        public class ApiKeyVM : IPromptVM
        {
            public string ApiKey { get; set; }

			public ICommand OkCommand { get; }

			public ApiKeyVM(Func<string, bool> validator)
			{
				this.OkCommand = new OkCmd(
                    okAction: () =>
					{
						// Checked again on execute because the command can run without CanExecute
						// having been queried first.
						if (validator(this.ApiKey))
						{
							this.RequestClose?.Invoke(this, new CloseDialogRequestEventArgs(true));
						}
					},
					validateFunc: () => validator(this.ApiKey));
			}

			private class OkCmd : ICommand
			{
				private readonly Action okAction;
				private readonly Func<bool> validateFunc;

				/// <summary>
				/// Tied to CommandManager.RequerySuggested, so WPF queries CanExecute again after
				/// input and the OK button follows the key as it is typed.
				/// </summary>
				public event EventHandler CanExecuteChanged
				{
					add { CommandManager.RequerySuggested += value; }
					remove { CommandManager.RequerySuggested -= value; }
				}

                public OkCmd(Action okAction, Func<bool> validateFunc)
                {
                    this.okAction = okAction;
                    this.validateFunc = validateFunc;
                }

                public bool CanExecute(object parameter) => this.validateFunc();

                public void Execute(object parameter) => this.okAction();
            }

			/// <summary>
			/// Raised with true to ask the dialog host to close with a positive result.
			/// </summary>
			public event EventHandler<CloseDialogRequestEventArgs> RequestClose;
        }
    }
}
