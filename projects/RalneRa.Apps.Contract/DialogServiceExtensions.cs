using System;
using RalneRa.Tools;

namespace RalneRa.Apps.Contract
{
    public static class DialogServiceExtensions
    {
        public static void ShowError(this IDialogService dialogService, Exception exception, string caption)
        {
            dialogService.ShowError(exception.Message, caption);
        }

        public static Option<string> PromptUserInputDialog(this IDialogService dialogService, string titleText, string initialText = "")
        {
            return dialogService.PromptUserForInput(titleText, initialText);
        }
    }
}
