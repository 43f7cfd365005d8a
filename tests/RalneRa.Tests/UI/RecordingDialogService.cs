using System;
using System.Collections.Generic;
using System.Windows;
using RalneRa.Apps.Contract;

namespace RalneRa.Tests.UI
{
    // Test double of IDialogService: answers credential prompts from a queue and records prompts and errors.
    internal class RecordingDialogService : IDialogService
    {
        public readonly Queue<Credentials> CredentialsAnswers = new Queue<Credentials>();
        public readonly List<string> Prompts = new List<string>();
        public readonly List<string> Errors = new List<string>();

        public Credentials PromptForCredentials(string message, string initialUsername)
        {
            Prompts.Add(message);
            return CredentialsAnswers.Dequeue();
        }

        public void ShowError(string message, string caption, string messageTitle = null) => Errors.Add($"{caption}: {message}");

        public string DisplayOpenFileDialog(string filter) => throw new NotSupportedException();
        public string[] DisplayOpenFilesDialog(string initialPath, string filter) => throw new NotSupportedException();
        public string DisplayOpenFolderDialog(string initialPath = null) => throw new NotSupportedException();
        public string DisplaySaveFileDialog(string initialPath, string filter) => throw new NotSupportedException();
        public IProgressObserver OpenProgressDialog(ProgressDialogMode mode) => throw new NotSupportedException();
        public string PromptUserForInput(string titleText, string initialText = "") => throw new NotSupportedException();
        public bool ShowDialogYN(string message, string caption, string messageTitle = null) => throw new NotSupportedException();
        public bool? ShowDialogYNC(string message, string caption, string messageTitle = null) => throw new NotSupportedException();
        public void ShowInfo(string message, string caption, string messageTitle = null) => throw new NotSupportedException();
        public void ShowWindow(Window window) => throw new NotSupportedException();
        public bool? ShowWindowDialog(Window window) => throw new NotSupportedException();
    }
}
