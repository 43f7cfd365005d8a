using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using RalneRa.Apps.Contract;
using Forms = System.Windows.Forms;

namespace RalneRa.Common.UI
{
    public class DialogService : IDialogService
    {
        private readonly Func<IntPtr> hwndGetter;
        private readonly ISyncRunner syncRunner;

        public DialogService(Func<IntPtr> hwndGetter, ISyncRunner syncRunner)
        {
            this.hwndGetter = hwndGetter;
            this.syncRunner = syncRunner;
        }

        private class Owner : Forms.IWin32Window
        {
            public IntPtr Handle { get; set; }
        }

        protected virtual void SetupWindow(Window window, IntPtr hwnd)
        {
            new WindowInteropHelper(window).Owner = hwnd;
        }

        public void ShowWindow(Window window)
        {
            syncRunner.Run(() =>
            {
                SetupWindow(window, hwndGetter());
                window.Show();
                window.Activate();
            });
        }

        public bool? ShowWindowDialog(Window window)
        {
            return syncRunner.Eval(() =>
            {
                SetupWindow(window, hwndGetter());
                return window.ShowDialog();
            });
        }

        private Forms.DialogResult ShowMessage(string message, string caption, string messageTitle, Forms.MessageBoxButtons buttons, Forms.MessageBoxIcon icon)
        {
            var text = messageTitle == null ? message : messageTitle + Environment.NewLine + Environment.NewLine + message;
            return syncRunner.Eval(() => Forms.MessageBox.Show(new Owner { Handle = hwndGetter() }, text, caption, buttons, icon));
        }

        public void ShowError(string message, string caption, string messageTitle = null)
        {
            ShowMessage(message, caption, messageTitle, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
        }

        public void ShowInfo(string message, string caption, string messageTitle = null)
        {
            ShowMessage(message, caption, messageTitle, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Information);
        }

        public bool ShowDialogYN(string message, string caption, string messageTitle = null)
        {
            return ShowMessage(message, caption, messageTitle, Forms.MessageBoxButtons.YesNo, Forms.MessageBoxIcon.Question) == Forms.DialogResult.Yes;
        }

        public bool? ShowDialogYNC(string message, string caption, string messageTitle = null)
        {
            switch (ShowMessage(message, caption, messageTitle, Forms.MessageBoxButtons.YesNoCancel, Forms.MessageBoxIcon.Question))
            {
                case Forms.DialogResult.Yes: return true;
                case Forms.DialogResult.No: return false;
                default: return null;
            }
        }

        private string ShowFileDialog(Forms.FileDialog dialog, string initialPath, string filter)
        {
            dialog.InitialDirectory = initialPath;
            dialog.Filter = filter;
            return syncRunner.Eval(() => dialog.ShowDialog(new Owner { Handle = hwndGetter() }) == Forms.DialogResult.OK ? dialog.FileName : null);
        }

        public string DisplayOpenFileDialog(string filter)
        {
            return ShowFileDialog(new Forms.OpenFileDialog(), null, filter);
        }

        public string[] DisplayOpenFilesDialog(string initialPath, string filter)
        {
            var dialog = new Forms.OpenFileDialog { Multiselect = true };
            return ShowFileDialog(dialog, initialPath, filter) == null ? null : dialog.FileNames;
        }

        public string DisplaySaveFileDialog(string initialPath, string filter)
        {
            return ShowFileDialog(new Forms.SaveFileDialog(), initialPath, filter);
        }

        public string DisplayOpenFolderDialog(string initialPath = null)
        {
            var dialog = new Forms.FolderBrowserDialog { SelectedPath = initialPath };
            return syncRunner.Eval(() => dialog.ShowDialog(new Owner { Handle = hwndGetter() }) == Forms.DialogResult.OK ? dialog.SelectedPath : null);
        }

        private bool ShowPrompt(string title, params FrameworkElement[] fields)
        {
            return syncRunner.Eval(() =>
            {
                var panel = new StackPanel { Margin = new Thickness(10) };
                var window = new Window { Title = title, Content = panel, Width = 360, SizeToContent = SizeToContent.Height, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                foreach (var field in fields)
                    panel.Children.Add(field);
                var ok = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
                ok.Click += (s, e) => window.DialogResult = true;
                panel.Children.Add(ok);
                return ShowWindowDialog(window) == true;
            });
        }

        public string PromptUserForInput(string titleText, string initialText = "")
        {
            return syncRunner.Eval(() =>
            {
                var textBox = new TextBox { Text = initialText };
                return ShowPrompt(titleText, textBox) ? textBox.Text : null;
            });
        }

        public Credentials PromptForCredentials(string message, string initialUsername)
        {
            return syncRunner.Eval(() =>
            {
                var username = new TextBox { Text = initialUsername };
                var password = new PasswordBox();
                return ShowPrompt(message, new Label { Content = "Username:" }, username, new Label { Content = "Password:" }, password)
                    ? new Credentials { Username = username.Text, Password = password.Password }
                    : null;
            });
        }

        public IProgressObserver OpenProgressDialog(ProgressDialogMode mode)
        {
            return syncRunner.Eval(() =>
            {
                var progress = new ProgressDialog(mode);
                if (mode == ProgressDialogMode.NonblockingModal)
                    ShowWindow(progress.Window);
                else
                    syncRunner.Enqueue(() => ShowWindowDialog(progress.Window), false);
                return progress;
            });
        }

        private class ProgressDialog : MarshalByRefObject, IProgressObserver
        {
            private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
            private readonly TextBlock operation = new TextBlock();
            private readonly ProgressBar bar = new ProgressBar { Height = 16, Margin = new Thickness(0, 8, 0, 0) };
            private bool closed;

            public ProgressDialog(ProgressDialogMode mode)
            {
                var panel = new StackPanel { Margin = new Thickness(10) };
                panel.Children.Add(operation);
                panel.Children.Add(bar);
                if (mode != ProgressDialogMode.Minimal)
                {
                    var cancel = new Button { Content = "Cancel", IsCancel = true, Width = 80, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
                    cancel.Click += (s, e) => cancellation.Cancel();
                    panel.Children.Add(cancel);
                }
                Window = new Window { Content = panel, Width = 400, SizeToContent = SizeToContent.Height, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                Window.Closed += (s, e) => closed = true;
            }

            public Window Window { get; }

            private T Get<T>(Func<T> getter) => Window.Dispatcher.Invoke(getter);

            private void Set(Action setter) => Window.Dispatcher.Invoke(setter);

            public string Title { get => Get(() => Window.Title); set => Set(() => Window.Title = value); }
            public string CurrentOperation { get => Get(() => operation.Text); set => Set(() => operation.Text = value); }
            public double Maximum { get => Get(() => bar.Maximum); set => Set(() => bar.Maximum = value); }
            public double CurrentProgress { get => Get(() => bar.Value); set => Set(() => bar.Value = value); }
            public CancellationToken CancellationToken => cancellation.Token;

            public void ReportComplete() => Dispose();

            public void Dispose()
            {
                Set(() =>
                {
                    if (!closed)
                        Window.Close();
                });
            }
        }
    }
}
