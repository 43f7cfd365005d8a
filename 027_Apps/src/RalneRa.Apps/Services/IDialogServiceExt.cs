/*
 * Wraps an existing IDialogService and forwards every one of its calls to it unchanged. It adds
 * two overloads that build a Window from a named XAML resource and bind it to a view model.
 * CreateWindow reads and parses the markup, sets the view model as DataContext and hooks its
 * RequestClose event. It then applies the caller's optional configuration, and the finished window
 * is shown through the wrapped service.
 */
using RalneRa.Apps.Contract;
using System;
using System.Windows;
using System.Windows.Markup;

namespace RalneRa.Apps.Services
{
    /// <summary>
    /// Extends IDialogService only with the XAML-based overloads; configureWindow may be omitted.
    /// </summary>
    public interface IDialogServiceExt : IDialogService
    {
        void ShowWindow(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null);
        bool? ShowWindowDialog(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null);
    }

    internal class DialogServiceExt : IDialogServiceExt
    {
        /// <summary>
        /// Target of all delegated calls, including the final display of windows built by
        /// CreateWindow.
        /// </summary>
        private readonly IDialogService inner;
        private readonly ResourceReader resourceReader;

        public DialogServiceExt(IDialogService inner, ResourceReader resourceReader)
        {
            this.inner = inner;
            this.resourceReader = resourceReader;
        }

        public string DisplayOpenFileDialog(string filter)
        {
            return inner.DisplayOpenFileDialog(filter);
        }

        public string[] DisplayOpenFilesDialog(string initialPath, string filter)
        {
            return inner.DisplayOpenFilesDialog(initialPath, filter);
        }

        public string DisplayOpenFolderDialog(string initialPath = null)
        {
            return inner.DisplayOpenFolderDialog(initialPath);
        }

        public string DisplaySaveFileDialog(string initialPath, string filter)
        {
            return inner.DisplaySaveFileDialog(initialPath, filter);
        }

        public IProgressObserver OpenProgressDialog(ProgressDialogMode mode)
        {
            return inner.OpenProgressDialog(mode);
        }

        public Credentials PromptForCredentials(string message, string initialUsername)
        {
            return inner.PromptForCredentials(message, initialUsername);
        }

        public string PromptUserForInput(string titleText, string initialText = "")
        {
            return inner.PromptUserForInput(titleText, initialText);
        }

        public bool ShowDialogYN(string message, string caption, string messageTitle = null)
        {
            return inner.ShowDialogYN(message, caption, messageTitle);
        }

        public bool? ShowDialogYNC(string message, string caption, string messageTitle = null)
        {
            return inner.ShowDialogYNC(message, caption, messageTitle);
        }

        public void ShowError(string message, string caption, string messageTitle = null)
        {
            inner.ShowError(message, caption, messageTitle);
        }

        public void ShowInfo(string message, string caption, string messageTitle = null)
        {
            inner.ShowInfo(message, caption, messageTitle);
        }

        /// <summary>
        /// The XAML overloads end here, so how a built window is displayed depends entirely on the
        /// wrapped service.
        /// </summary>
        public void ShowWindow(Window window)
        {
            inner.ShowWindow(window);
        }

        public bool? ShowWindowDialog(Window window)
        {
            return inner.ShowWindowDialog(window);
        }

        public void ShowWindow(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null)
        {
            var dialog = CreateWindow(xamlFileName, vm, configureWindow);
            ShowWindow(dialog);
        }

        /// <summary>
        /// Returns what the wrapped modal call returns, which reflects the DialogResult assigned
        /// when the view model requests closing.
        /// </summary>
        public bool? ShowWindowDialog(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null)
        {
            var dialog = CreateWindow(xamlFileName, vm, configureWindow);
            return ShowWindowDialog(dialog);
        }

        private Window CreateWindow(string xamlFileName, IPromptVM vm, Action<Window> configureWindow)
        {
            // The extension is appended here, so callers pass a bare name: "Settings" reads the
            // resource "Settings.xaml".
            var xaml = resourceReader.ReadAsString(xamlFileName + ".xaml");
            var dialog = XamlReader.Parse(xaml) as Window;
            dialog.DataContext = vm;
            // Hooked before the window is shown, so the view model can close it at any point after
            // creation.
            vm.RequestClose += Vm_RequestClose;
            void Vm_RequestClose(object source, CloseDialogRequestEventArgs args)
            {
                // Detaching first means a later RequestClose from the same view model no longer
                // reaches this window.
                vm.RequestClose -= Vm_RequestClose;
                try
                {
                    // Set before Close so a modal caller receives the view model's chosen result
                    // rather than the default.
                    dialog.DialogResult = args.DialogResult;
                }
                catch (InvalidOperationException)
                {
                    // Window was not shown as a dialog; DialogResult cannot be set.
                }
                dialog.Close();
            }
            // Runs last, after DataContext and the close handler are in place, so the callback
            // sees a fully wired window just before it is shown.
            configureWindow?.Invoke(dialog);
            return dialog;
        }
    }
}
