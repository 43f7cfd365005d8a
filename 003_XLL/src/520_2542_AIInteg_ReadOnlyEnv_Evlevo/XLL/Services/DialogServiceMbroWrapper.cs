using RalneRa.Apps.Contract;
using RalneRa.Tools;
using System.Windows;

namespace RalneRa.XLL.Services
{
    internal class DialogServiceMbroWrapper : MBRO, IDialogService
    {
        private readonly IDialogService dialogService;
        public DialogServiceMbroWrapper(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }


        public string DisplayOpenFileDialog(string filter)
        {
            return dialogService.DisplayOpenFileDialog(filter);
        }

        public string[] DisplayOpenFilesDialog(string initialPath, string filter)
        {
            return dialogService.DisplayOpenFilesDialog(initialPath, filter);
        }

        public string DisplayOpenFolderDialog(string initialPath = null)
        {
            return dialogService.DisplayOpenFolderDialog(initialPath);
        }

        public string DisplaySaveFileDialog(string initialPath, string filter)
        {
            return dialogService.DisplaySaveFileDialog(initialPath, filter);
        }

        public IProgressObserver OpenProgressDialog(ProgressDialogMode mode)
        {
            return dialogService.OpenProgressDialog(mode);
        }

        public Credentials PromptForCredentials(string message, string initialUsername)
        {
            return dialogService.PromptForCredentials(message, initialUsername);
        }

        public string PromptUserForInput(string titleText, string initialText = "")
        {
            return dialogService.PromptUserForInput(titleText, initialText);
        }

        public bool ShowDialogYN(string message, string caption, string messageTitle = null)
        {
            return dialogService.ShowDialogYN(message, caption, messageTitle);
        }

        public bool? ShowDialogYNC(string message, string caption, string messageTitle = null)
        {
            return dialogService.ShowDialogYNC(message, caption, messageTitle);
        }

        public void ShowError(string message, string caption, string messageTitle = null)
        {
            dialogService.ShowError(message, caption, messageTitle);
        }

        public void ShowInfo(string message, string caption, string messageTitle = null)
        {
            dialogService.ShowInfo(message, caption, messageTitle);
        }

        public void ShowWindow(Window window)
        {
            dialogService.ShowWindow(window);
        }

        public bool? ShowWindowDialog(Window window)
        {
            return dialogService.ShowWindowDialog(window);
        }
    }
}
