using System.Windows;

namespace RalneRa.Apps.Contract
{
    public interface IDialogService
    {
        string DisplayOpenFileDialog(string filter);
        string[] DisplayOpenFilesDialog(string initialPath, string filter);
        string DisplayOpenFolderDialog(string initialPath = null);
        string DisplaySaveFileDialog(string initialPath, string filter);
        IProgressObserver OpenProgressDialog(ProgressDialogMode mode);
        Credentials PromptForCredentials(string message, string initialUsername);
        string PromptUserForInput(string titleText, string initialText = "");
        bool ShowDialogYN(string message, string caption, string messageTitle = null);
        bool? ShowDialogYNC(string message, string caption, string messageTitle = null);
        void ShowError(string message, string caption, string messageTitle = null);
        void ShowInfo(string message, string caption, string messageTitle = null);
        void ShowWindow(Window window);
        bool? ShowWindowDialog(Window window);
    }
}
