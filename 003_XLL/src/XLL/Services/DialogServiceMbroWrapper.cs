/*
 * Exposes a dialog service across the AppDomain boundary by forwarding every call to the wrapped
 * service. Only progress dialogs need extra work. Their observer is handed out by value, and its
 * cancellation is bridged back through a CancellationRelay that the host registers on the real
 * token. Property and method calls on the copy go to the inner observer it holds.
 */
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using System;
using System.Threading;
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
            // The wrapper passes itself as owner so that the copy can later ask the host side to
            // register cancellation.
            return new ProgressObserverByValue(dialogService.OpenProgressDialog(mode), this);
        }

        public void RelayCancellation(IProgressObserver progress, CancellationRelay relay)
        {
            // Runs where the host token lives: when that token is cancelled, relay.Cancel fires,
            // and if it is already cancelled, Register invokes the callback at once.
            progress.CancellationToken.Register(relay.Cancel);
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

        // Goes to the app by value: a CancellationToken can't cross AppDomains, so the app gets its own, cancelled with the host's.
        [Serializable]
        private class ProgressObserverByValue : IProgressObserver
        {
            /// <summary>
            /// The property setters, ReportComplete and Dispose all forward to this observer.
            /// </summary>
            private readonly IProgressObserver inner;
            private readonly DialogServiceMbroWrapper owner;
            [NonSerialized]
            private CancellationRelay cancellation;

            public ProgressObserverByValue(IProgressObserver inner, DialogServiceMbroWrapper owner)
            {
                this.inner = inner;
                this.owner = owner;
            }

            public string Title { get => inner.Title; set => inner.Title = value; }
            public string CurrentOperation { get => inner.CurrentOperation; set => inner.CurrentOperation = value; }
            public double Maximum { get => inner.Maximum; set => inner.Maximum = value; }
            public double CurrentProgress { get => inner.CurrentProgress; set => inner.CurrentProgress = value; }

            public CancellationToken CancellationToken
            {
                get
                {
                    // The first read creates the relay and registers it with the host token; later
                    // reads reuse it. Example: the host cancels, relay.Cancel runs, its source
                    // cancels, and this token then reports cancellation.
                    if (cancellation == null)
                        owner.RelayCancellation(inner, cancellation = new CancellationRelay());
                    return cancellation.Token;
                }
            }

            public void ReportComplete() => inner.ReportComplete();

            public void Dispose() => inner.Dispose();
        }

        /// <summary>
        /// Holds the CancellationTokenSource that links the two sides: Cancel is called from the
        /// host token's registration, and the app-side observer reads Token.
        /// </summary>
        public class CancellationRelay : MBRO
        {
            /// <summary>
            /// A CancellationTokenSource can't be reset, so once Cancel runs, the token stays
            /// cancelled.
            /// </summary>
            private readonly CancellationTokenSource source = new CancellationTokenSource();

            public CancellationToken Token => source.Token;

            public void Cancel() => source.Cancel();
        }
    }
}
