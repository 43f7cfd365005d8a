/*
 * Builds the IDE's keyboard shortcut table when the service starts, and makes each binding's keys
 * persist between sessions. OnStarted creates global and scoped shortcuts. Each one pairs a
 * display name, key and modifiers with a factory that resolves a command on Workspace2 from the
 * Unity container. Each is added to the inherited Shortcuts list and assigned to a handle
 * property. Every shortcut is then registered with the Jot Tracker, keyed by name, so stored Key
 * and ModifierKeys values are applied over the defaults written here.
 */
using System.Windows.Input;
using Jot;
using Thingie.WPF.KeyboardShortcuts;
using Unity;
using Key = System.Windows.Input.Key;
using GlobalShortcut = RalneRa.Tools.GlobalShortcut;
using ScopedShortcut = RalneRa.Tools.ScopedShortcut;

namespace RalneRa.Services
{
    public class TQShortcutService : ShortcutService
    {
        /// <summary>
        /// Kept for the lambdas below, which resolve Workspace2 and UIManager each time they are
        /// invoked rather than once at startup.
        /// </summary>
        private readonly IUnityContainer unityContainer;
        /// <summary>
        /// The handle properties hold shortcuts that OnStarted creates, so they stay null until
        /// OnStarted has run.
        /// </summary>
        public ShortcutHandle ConnectToWorkbook { get; set; }
        public ShortcutHandle ConnectCustom { get; set; }
        public ShortcutHandle Run { get; set; }
        public ShortcutHandle Build { get; set; }
        public ShortcutHandle Debug { get; set; }
        public ShortcutHandle RestorePackages { get; set; }
        public ShortcutHandle PublishPackage { get; set; }
        public ShortcutHandle ManagePackages { get; set; }
        public ShortcutHandle Stop { get; set; }
        public ShortcutHandle WriteResults { get; set; }
        public ShortcutHandle NextTab { get; set; }
        public ShortcutHandle PrevTab { get; set; }
        public ShortcutHandle CloseTab { get; set; }
        public ShortcutHandle Autocomplete { get; set; }
        public ShortcutHandle GptComplete { get; set; }
        public ShortcutHandle RefreshSchema { get; set; }
        public ShortcutHandle Format { get; set; }
        public ShortcutHandle GoToDefinition { get; set; }
        public ShortcutHandle ToggleLineComment { get; set; }
        public ShortcutHandle Duplicate { get; set; }
        public ShortcutHandle Save { get; set; }
        public ShortcutHandle SaveAll { get; set; }

        /// <summary>
        /// Only stores the container; no shortcut exists until OnStarted is called.
        /// </summary>
        public TQShortcutService(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer;
        }

        protected override void OnStarted()
        {
            // The base start-up runs before any shortcut is added to Shortcuts.
            base.OnStarted();
            // An assignment expression yields the assigned value, so each line stores the new
            // shortcut in a handle property and adds that same instance to Shortcuts.
            // GlobalShortcut receives only a command factory: Ctrl+Alt+T here resolves
            // Workspace2.ConnectSQLiteCommand at the moment the factory is called, not now.
            Shortcuts.Add(ConnectToWorkbook = new GlobalShortcut("Connect SQLite", Key.T, ModifierKeys.Alt | ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().ConnectSQLiteCommand) { Category = "Global" });
            Shortcuts.Add(ConnectCustom = new GlobalShortcut("Connect custom", Key.C, ModifierKeys.Alt | ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().ConnectSQLiteCustomCommand) { Category = "Global" });
            // ScopedShortcut also receives a second factory that resolves UI.Undocked.UIManager,
            // passed beside the command factory. The Category initializer sets a grouping label
            // after construction.
            Shortcuts.Add(Run = new ScopedShortcut("Run", Key.F5, ModifierKeys.None, () => unityContainer.Resolve<Model.Workspace2>().RunCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Scripts" });
            Shortcuts.Add(Stop = new ScopedShortcut("Stop", Key.F5, ModifierKeys.Shift, () => unityContainer.Resolve<Model.Workspace2>().CancelScriptOperationCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Scripts" });
            Shortcuts.Add(WriteResults = new GlobalShortcut("Write results", Key.Insert, ModifierKeys.Alt, () => unityContainer.Resolve<Model.Workspace2>().WriteResultsCommand) { Category = "Scripts" });
            Shortcuts.Add(Duplicate = new ScopedShortcut("Duplicate", Key.T, ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().DuplicateScriptCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Scripts" });
            // All four Project shortcuts use Ctrl+Shift and differ only by key: B, R, P or D.
            Shortcuts.Add(Build = new ScopedShortcut("Build", Key.B, ModifierKeys.Control | ModifierKeys.Shift, () => unityContainer.Resolve<Model.Workspace2>().BuildCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Project" });
            Shortcuts.Add(RestorePackages = new ScopedShortcut("Restore packages", Key.R, ModifierKeys.Control | ModifierKeys.Shift, () => unityContainer.Resolve<Model.Workspace2>().RestorePackagesCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Project" });
            Shortcuts.Add(PublishPackage = new ScopedShortcut("Publish package", Key.P, ModifierKeys.Control | ModifierKeys.Shift, () => unityContainer.Resolve<Model.Workspace2>().PublishPackageCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Project" });
            Shortcuts.Add(ManagePackages = new ScopedShortcut("Manage project packages", Key.D, ModifierKeys.Control | ModifierKeys.Shift, () => unityContainer.Resolve<Model.Workspace2>().ManagePackagesCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Project" });
            // The Debugger group binds F5, F9, F10 and F11, alone or with Shift, to the debugger
            // commands on Workspace2.
            Shortcuts.Add(Debug = new ScopedShortcut("Debug", Key.F5, ModifierKeys.None, () => unityContainer.Resolve<Model.Workspace2>().DebugCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Debugger" });
            Shortcuts.Add(Format = new ScopedShortcut("Continue", Key.F5, ModifierKeys.None, () => unityContainer.Resolve<Model.Workspace2>().ContinueCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Debugger" });
            Shortcuts.Add(Format = new ScopedShortcut("Step over", Key.F10, ModifierKeys.None, () => unityContainer.Resolve<Model.Workspace2>().StepOverCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Debugger" });
            Shortcuts.Add(Format = new ScopedShortcut("Step into", Key.F11, ModifierKeys.None, () => unityContainer.Resolve<Model.Workspace2>().StepIntoCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Debugger" });
            Shortcuts.Add(Format = new ScopedShortcut("Step out", Key.F11, ModifierKeys.Shift , () => unityContainer.Resolve<Model.Workspace2>().StepOutCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Debugger" });
            Shortcuts.Add(Format = new ScopedShortcut("Toggle breakpoint", Key.F9, ModifierKeys.None , () => unityContainer.Resolve<Model.Workspace2>().ToggleBreakpointCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Debugger" });
            Shortcuts.Add(Format = new ScopedShortcut("Detach", Key.F5, ModifierKeys.Shift , () => unityContainer.Resolve<Model.Workspace2>().DetachCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Debugger" });
            // Key.Next and Key.Prior are WPF's names for PageDown and PageUp, so these defaults
            // are Ctrl+Alt+PageDown and Ctrl+Alt+PageUp.
            Shortcuts.Add(NextTab = new ScopedShortcut("Next tab", Key.Next, ModifierKeys.Alt|ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().NextDocumentCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Tabs" });
            Shortcuts.Add(PrevTab = new ScopedShortcut("Prev tab", Key.Prior, ModifierKeys.Alt|ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().PrevDocumentCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Tabs" });
            Shortcuts.Add(CloseTab = new ScopedShortcut("Close tab", Key.F4, ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().CloseDocumentCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Tabs" });
            // Key.Space with Control is Ctrl+Space. Key.Return on the next line is the Enter key,
            // which gives Ctrl+Enter.
            Shortcuts.Add(Autocomplete = new ScopedShortcut("Autocomplete", Key.Space, ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().InvokeAutocompleteCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            Shortcuts.Add(Autocomplete = new ScopedShortcut("GPT complete", Key.Return, ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().InvokeGptCompleteCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            Shortcuts.Add(Autocomplete = new ScopedShortcut("Navigate back", Key.Left, ModifierKeys.Alt, () => unityContainer.Resolve<Model.Workspace2>().NavigateBackwardCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            Shortcuts.Add(Autocomplete = new ScopedShortcut("Navigate forward", Key.Right, ModifierKeys.Alt, () => unityContainer.Resolve<Model.Workspace2>().NavigateForwardCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            Shortcuts.Add(GoToDefinition = new ScopedShortcut("Go to definition", Key.F12, ModifierKeys.None, () => unityContainer.Resolve<Model.Workspace2>().GoToDefinitionCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            // Key.Oem2 is the slash key on a US layout, so this default is Ctrl+/. Key.OemPeriod
            // two lines below gives Ctrl+period.
            Shortcuts.Add(ToggleLineComment = new ScopedShortcut("Toggle line comment", Key.Oem2, ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().ToggleLineCommentCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            Shortcuts.Add(Format = new ScopedShortcut("Open code fixes", Key.OemPeriod, ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().OpenCodeFixesCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            Shortcuts.Add(Format = new ScopedShortcut("Format", Key.Return, ModifierKeys.Control|ModifierKeys.Shift, () => unityContainer.Resolve<Model.Workspace2>().FormatCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            // Save and Save all share Key.S and differ only by the Shift modifier: Ctrl+S versus
            // Ctrl+Shift+S.
            Shortcuts.Add(Save = new ScopedShortcut("Save", Key.S, ModifierKeys.Control, () => unityContainer.Resolve<Model.Workspace2>().SaveDocumentCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Files" });
            Shortcuts.Add(SaveAll = new ScopedShortcut("Save all", Key.S, ModifierKeys.Control|ModifierKeys.Shift, () => unityContainer.Resolve<Model.Workspace2>().SaveAllDocumentsCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Files" });
            Shortcuts.Add(RefreshSchema = new ScopedShortcut("Refresh schema", Key.F8, ModifierKeys.None,() => unityContainer.Resolve<Model.Workspace2>().RefreshSchemaCommand, () => unityContainer.Resolve<UI.Undocked.UIManager>()) { Category = "Editor" });
            // Tracking starts only after every shortcut is in the list, so all defaults above are
            // set before any stored values are applied over them.
            var tracker = unityContainer.Resolve<Tracker>();
            // Jot identifies each ShortcutHandle by its Name and persists only Key and
            // ModifierKeys. Changing a shortcut's display text therefore detaches it from its
            // saved binding, and handles that share a name share one stored entry.
            tracker.Configure<ShortcutHandle>()
                .Id(x => x.Name)
                .Properties(sh => new
                {
                    sh.Key,
                    sh.ModifierKeys,
                });
            // Track applies any saved Key and ModifierKeys to each handle and follows later
            // changes to them, so customised keys come back on the next start.
            Shortcuts.ForEach(s => tracker.Track(s));
        }

        /// <summary>
        /// Overrides the base hook with an empty body, so no extra step runs here before a shortcut
        /// executes.
        /// </summary>
        protected override void BeforeExecuteShortcut(ShortcutHandle shortcutHandle)
        {
        }

        /// <summary>
        /// Fixed display name of this service.
        /// </summary>
        public string Name => "Shortcuts";
    }
}
