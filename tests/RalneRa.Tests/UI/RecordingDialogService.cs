using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using RalneRa.Apps.Contract;

namespace RalneRa.Tests.UI
{
    // Test double of IDialogService: answers credential prompts, yes/no questions and input prompts from queues and records prompts, questions,
    // infos and errors.
    internal class RecordingDialogService : IDialogService
    {
        public readonly Queue<Credentials> CredentialsAnswers = new Queue<Credentials>();
        public readonly Queue<bool> YesNoAnswers = new Queue<bool>();
        public readonly Queue<string> InputAnswers = new Queue<string>();
        public readonly List<string> Prompts = new List<string>();
        public readonly List<string> Questions = new List<string>();
        public readonly List<string> Infos = new List<string>();
        public readonly List<string> Errors = new List<string>();

        public Credentials PromptForCredentials(string message, string initialUsername)
        {
            Prompts.Add(message);
            return CredentialsAnswers.Dequeue();
        }

        public bool ShowDialogYN(string message, string caption, string messageTitle = null)
        {
            Questions.Add(message);
            return YesNoAnswers.Dequeue();
        }

        public void ShowError(string message, string caption, string messageTitle = null) => Errors.Add($"{caption}: {message}");

        public void ShowInfo(string message, string caption, string messageTitle = null) => Infos.Add($"{caption}: {message}");

        public IProgressObserver OpenProgressDialog(ProgressDialogMode mode) => new Progress();

        public string DisplayOpenFileDialog(string filter) => throw new NotSupportedException();
        public string[] DisplayOpenFilesDialog(string initialPath, string filter) => throw new NotSupportedException();
        public string FolderAnswer { get; set; }

        public string DisplayOpenFolderDialog(string initialPath = null) => FolderAnswer ?? throw new NotSupportedException();
        public string DisplaySaveFileDialog(string initialPath, string filter) => throw new NotSupportedException();
        public string PromptUserForInput(string titleText, string initialText = "")
        {
            Prompts.Add(titleText);
            return InputAnswers.Dequeue();
        }
        public bool? ShowDialogYNC(string message, string caption, string messageTitle = null) => throw new NotSupportedException();
        public void ShowWindow(Window window) => throw new NotSupportedException();
        public bool? ShowWindowDialog(Window window) => throw new NotSupportedException();

        // By reference into apps' AppDomains, as the runtime's progress dialog goes.
        private class Progress : MarshalByRefObject, IProgressObserver
        {
            private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

            public string Title { get; set; }
            public string CurrentOperation { get; set; }
            public double Maximum { get; set; }
            public double CurrentProgress { get; set; }
            public CancellationToken CancellationToken => cancellation.Token;

            public void ReportComplete()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
