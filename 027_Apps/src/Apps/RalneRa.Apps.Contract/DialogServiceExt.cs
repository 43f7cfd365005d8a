/*
 * Wraps an inner dialog service, passing most calls straight through while adding Jot state
 * tracking and windows built from XAML resources. Both window-showing overloads register the
 * window with the tracker before delegating, so every window shown through this class is tracked.
 * The string-based overloads load a named XAML resource, parse it into a Window bound to a view
 * model, set the tracker id to the file name, then show it. The property-grid dialog tracks the
 * edited object itself and explicitly persists it only when the dialog returns true.
 */
using RalneRa.Apps.Views;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;

namespace RalneRa.Apps.Contract
{
    /// <summary>
    /// Extends the base dialog service with windows parsed from XAML resources, a tree dialog and a
    /// property-grid editor.
    /// </summary>
    public interface IDialogServiceExt : IDialogService
    {
        void ShowWindow(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null);
        bool? ShowWindowDialog(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null);
        bool? ShowTreeDialog(TreeVM treeVM);
        bool? ShowInPropertyGrid(IPromptVM2 target, Action<Window> adjustDialogAction = null, bool track = true);
    }

    /// <summary>
    /// A view model raises RequestClose to close the XAML window it is bound to; the event args
    /// carry the dialog result to apply.
    /// </summary>
    public interface IPromptVM
    {
        event EventHandler<CloseDialogRequestEventArgs> RequestClose;
    }

    public interface IPromptVM2
    {
        string Title { get; }
        bool CanClose();
        bool OnClosing();
    }

    class DialogServiceExt : IDialogServiceExt
    {
        readonly IDialogService inner;
        readonly ResourceReader resourceReader;
        /// <summary>
        /// Jot tracker that applies and stores per-object state, keyed by the id configured for
        /// each object.
        /// </summary>
        readonly Jot.Tracker tracker;

        public DialogServiceExt(IDialogService inner, ResourceReader resourceReader, Jot.Tracker tracker)
        {
            this.inner = inner;
            this.resourceReader = resourceReader;
            this.tracker = tracker;
        }

        public string DisplayOpenFileDialog(string filter)
        {
            return inner.DisplayOpenFileDialog(filter);
        }

        public string[]? DisplayOpenFilesDialog(string? initialPath, string? filter)
        {
            return inner.DisplayOpenFilesDialog(initialPath, filter);
        }

        public string? DisplayOpenFolderDialog(string? initialPath = null)
        {
            return inner.DisplayOpenFolderDialog(initialPath);
        }

        public string? DisplaySaveFileDialog(string? initialPath, string filter)
        {
            return inner.DisplaySaveFileDialog(initialPath, filter);
        }

        public IProgressObserver OpenProgressDialog(ProgressDialogMode mode)
        {
            return inner.OpenProgressDialog(mode);
        }

        public Credentials? PromptForCredentials(string message, string? initialUsername)
        {
            return inner.PromptForCredentials(message, initialUsername);
        }

        public string? PromptUserForInput(string titleText, string initialText = "")
        {
            return inner.PromptUserForInput(titleText, initialText);
        }

        public bool ShowDialogYN(string message, string caption, string? messageTitle = null)
        {
            return inner.ShowDialogYN(message, caption, messageTitle);
        }

        public bool? ShowDialogYNC(string message, string caption, string? messageTitle = null)
        {
            return inner.ShowDialogYNC(message, caption, messageTitle);
        }

        public void ShowError(string message, string caption, string? messageTitle = null)
        {
            inner.ShowError(message, caption, messageTitle);
        }

        public void ShowInfo(string message, string caption, string? messageTitle = null)
        {
            inner.ShowInfo(message, caption, messageTitle);
        }

        public void ShowWindow(Window window)
        {
            // Track runs before the window is shown, so stored state is applied before it appears.
            tracker.Track(window);
            inner.ShowWindow(window);
        }

        public bool? ShowWindowDialog(Window window)
        {
            tracker.Track(window);
            return inner.ShowWindowDialog(window);
        }

        public void ShowWindow(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null)
        {
            var dialog = CreateWindow(xamlFileName, vm, configureWindow);
            // The id must be set before ShowWindow calls Track, so state is stored per XAML file
            // name; two windows from the same file share one stored state.
            tracker.Configure(dialog).Id(_ => xamlFileName);
            ShowWindow(dialog);
        }

        public bool? ShowWindowDialog(string xamlFileName, IPromptVM vm, Action<Window> configureWindow = null)
        {
            var dialog = CreateWindow(xamlFileName, vm, configureWindow);
            tracker.Configure(dialog).Id(_ => xamlFileName);
            return ShowWindowDialog(dialog);
        }

        Window CreateWindow(string xamlFileName, IPromptVM vm, Action<Window> configureWindow)
        {
            // The resource name is the given name plus ".xaml", so "Settings" reads
            // "Settings.xaml".
            var xaml = resourceReader.ReadAsString(xamlFileName + ".xaml");
            var thingieVersion = typeof(Thingie.WPF.ChangeNotifierBase).Assembly.GetName().Version;
            // Rewrites each assembly=Thingie.WPF reference, up to the closing quote, into a full
            // name carrying the version of the Thingie.WPF assembly loaded here, so the parsed
            // XAML resolves to that same assembly; assembly=Thingie.WPF" becomes
            // assembly=Thingie.WPF,Version=<loaded version>,Culture=neutral,PublicKeyToken=..."
            // with the quote kept.
            xaml = Regex.Replace(xaml, @"assembly=Thingie.WPF[^""]*", $"assembly=Thingie.WPF,Version={thingieVersion},Culture=neutral,PublicKeyToken=91b44e520a663dad");
            // If the root element is not a Window, the as-cast yields null and the next line
            // throws NullReferenceException.
            var dialog = XamlReader.Parse(xaml) as Window;
            dialog.DataContext = vm;

            void OnRequestClose(object source, CloseDialogRequestEventArgs args)
            {
                // Unsubscribing first makes the handler run only once and drops the view model's
                // reference to the closed window.
                vm.RequestClose -= OnRequestClose;
                try
                {
                    // Setting DialogResult on a modal WPF window also begins closing it; on a
                    // modeless window WPF throws, which is caught below.
                    dialog.DialogResult = args.DialogResult;
                }
                catch (InvalidOperationException)
                {
                    // window was shown modelessly; it has no dialog result
                }
                dialog.Close();
            }

            vm.RequestClose += OnRequestClose;

            // Runs last, so caller settings override the DataContext and defaults set above.
            configureWindow?.Invoke(dialog);

            return dialog;
        }

        public bool? ShowTreeDialog(TreeVM treeVM)
        {
            var dialog = new TreeDialog(treeVM);
            // Routed through the Window overload, so the tree dialog is tracked like any other
            // window.
            return ShowWindowDialog(dialog);
        }

        public bool? ShowInPropertyGrid(IPromptVM2 target, Action<Window> adjustDialogAction = null, bool track = true)
        {
            var dialog = new ObjectEditDialog(target);
            if (track)
            {
                // With track false the target is not registered with the tracker here.
                tracker.Track(target);
            }
            adjustDialogAction?.Invoke(dialog);

            var result = ShowWindowDialog(dialog);
            if (result == true)
            {
                // Explicit persistence happens only on true; a false or null result does not write
                // the target's state here.
                tracker.Persist(target);
            }
            return result;
        }
    }

}
