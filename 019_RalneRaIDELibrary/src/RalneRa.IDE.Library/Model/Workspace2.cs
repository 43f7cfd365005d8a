/*
 * Holds the IDE's open documents and every command the UI binds to, all built once in the
 * constructor from injected services. Documents enter through OpenDocument or OpenDocumentAsync,
 * which subscribe to each document's PropertyChanged and Closed events. They leave through
 * RemoveDocument, which unsubscribes and closes them. Setting CurrentDocument drives the rest:
 * when the selection is an InteractiveScript it rebuilds the object explorer and results viewer
 * models, and later Result changes on that script rebuild the results viewer again. Event
 * aggregator subscriptions let other parts of the UI open documents, run a duplicated script or
 * refresh every open script's catalog.
 */
using NLog;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Common.UI.Commands;
using RalneRa.Data;
using RalneRa.Data.CSV;
using RalneRa.Data.GoogleSheets;
using RalneRa.Data.MailChimp;
using RalneRa.Data.AirTable;
using RalneRa.Data.Monday;
using RalneRa.Engines;
using RalneRa.FileSystem;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Tools;
using RalneRa.Licensing;
using RalneRa.Logging;
using RalneRa.Logging.UI;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.ProjectServices.Implementation;
using RalneRa.Services;
using RalneRa.Tools;
using RalneRa.UI.Main;
using RalneRa.UI.Main.Commands;
using RalneRa.UI.Main.Commands.DebuggerCommands;
using RalneRa.UI.Main.Commands.EditorCommands;
using RalneRa.UI.Main.Commands.MiscCommands;
using RalneRa.UI.Main.Commands.ModuleCommands;
using RalneRa.UI.Main.Commands.ScriptCommands;
using RalneRa.UI.Panes.CodeEditor;
using RalneRa.UI.Panes.CodeExplorer;
using RalneRa.UI.Panes.ObjectExplorer;
using RalneRa.UI.Panes.ResultsGrid;
using RalneRa.UI.Undocked;
using Thingie.WPF;
using ICSharpCode.AvalonEdit.Editing;
using RalneRa.Connectors;
using RalneRa.Runtime.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Unity;

namespace RalneRa.Model
{
    /// <summary>
    /// ChangeNotifierBase supplies OnPropertyChanged, which lets bindings follow CurrentDocument,
    /// ObjectExplorerVM and ResultsViewerVM each time one of them is replaced.
    /// </summary>
    public class Workspace2 : ChangeNotifierBase
    {
        public IDialogService DialogService { get; }

        /// <summary>
        /// Static message keys for the event aggregator. The constructor subscribes to both, so any
        /// code holding the aggregator can send them without a reference to this workspace. The
        /// string payload of this one is the text handed to Duplicate.
        /// </summary>
        public static Event<string> RunAsDuplicateScriptRequested = new Event<string>("RunAsDuplicateScriptRequested");

        public static Event<object> RefreshAllScriptsRequested = new Event<object>("RefreshAllScriptsRequested");

        /// <summary>
        /// Backing list of open documents. It is exposed only as IEnumerable through Documents, so
        /// additions and removals go through the open and remove methods, which also attach and
        /// detach the document event handlers.
        /// </summary>
        readonly ObservableCollection<TxtFileItem> documents;
        readonly IExcelAccessor excelAccessor;
        readonly ProjectsSource projectsSource;
        readonly EventAggregator eventAggregator;

        /// <summary>
        /// Every command created in the constructor, in creation order; GetCommand searches this
        /// sequence by type.
        /// </summary>
        public IEnumerable<RalneRaCommand> Commands { get; }

        public UIManager UIManager { get; }
        public IUnityContainer Container { get; }

        ResultsViewerVM resultsViewerVM;

        public event PropertyChangedEventHandler CurrentDocumentPropertyChanged;
        public event EventHandler CurrentDocumentChanged;

        /// <summary>
        /// Null when nothing is selected, and set back to null once the last document is removed.
        /// </summary>
        TxtFileItem currentDocument;

        public RalneRaCommand ConnectSQLiteCommand { get; }
        public RalneRaCommand ConnectCSharpCommand { get; }

        public List<RalneRaCommand> DropdownCommands { get; }

        public RalneRaCommand ConnectSQLiteCustomCommand { get; }
        public RalneRaCommand ConnectCSharpCustomCommand { get; }
        public RalneRaCommand ConnectSQLServerCommand { get; }
        public RalneRaCommand ConnectPostgreSQLCommand { get; }
        public RalneRaCommand ConnectMySQLCommand { get; }
        public RalneRaCommand ConnectOracleCommand { get; }
        public RalneRaCommand ConnectSnowflakeCommand { get; }
        public RalneRaCommand ConnectODBCCommand { get; }

        public RalneRaCommand RunCommand { get; }


        public RalneRaCommand CancelScriptOperationCommand { get; }

        public RalneRaCommand DuplicateScriptCommand { get; }

        public RalneRaCommand ShowSettingsCommand { get; }

        public RalneRaCommand SaveDocumentCommand { get; }

        public RalneRaCommand SaveAllDocumentsCommand { get; }

        public RalneRaCommand WriteResultsCommand { get; }


        public RalneRaCommand ConfigureScriptCommand { get; }

        public RalneRaCommand ReconnectCommand { get; }
        public RalneRaCommand DisconnectCommand { get; }

        public RalneRaCommand ToggleConnectionCommand { get; }

        public RalneRaCommand ResetIDELayoutCommand { get; }

        public RalneRaCommand LeaveFeedbackCommand { get; }

        public RalneRaCommand NextDocumentCommand { get; }

        public RalneRaCommand PrevDocumentCommand { get; }

        public RalneRaCommand CloseDocumentCommand { get; }


        public RalneRaCommand InvokeAutocompleteCommand { get; }
        public RalneRaCommand InvokeGptCompleteCommand { get; }
        public RalneRaCommand GoToDefinitionCommand { get; }

        public RalneRaCommand ToggleLineCommentCommand { get; }

        public RalneRaCommand FormatCommand { get; }

        public RalneRaCommand OpenCodeFixesCommand { get; }

        public RalneRaCommand ToggleBreakpointCommand { get; }

        public RalneRaCommand RefreshSchemaCommand { get; }


        public RalneRaCommand BuildCommand { get; }
        public RalneRaCommand DebugCommand { get; }
        public RalneRaCommand RestorePackagesCommand { get; }
        public RalneRaCommand PublishPackageCommand { get; }
        public RalneRaCommand ManagePackagesCommand { get; }


        public RalneRaCommand ActivateLicenseCommand { get; }
        public RalneRaCommand UpdateCommand { get; }
        public RalneRaCommand DetachCommand { get; }
        public RalneRaCommand BreakCommand { get; }
        public RalneRaCommand ContinueCommand { get; }
        public RalneRaCommand StepOverCommand { get; }
        public RalneRaCommand StepIntoCommand { get; }
        public RalneRaCommand StepOutCommand { get; }
        public RalneRaCommand StopOnExceptionsCommand { get; }

        public NavigateCommand NavigateForwardCommand { get; }
        public NavigateCommand NavigateBackwardCommand { get; }


        public CodeExplorerVM CodeExplorerVM { get; }



        ObjectExplorerVM objectExplorerVM;
        /// <summary>
        /// Replaced rather than mutated whenever the selection changes. The private setter raises
        /// PropertyChanged so bound panes pick up the new instance. It is null while the selection
        /// is not an InteractiveScript.
        /// </summary>
        public ObjectExplorerVM ObjectExplorerVM
        {
            get { return objectExplorerVM; }
            private set
            {
                objectExplorerVM = value;
                OnPropertyChanged(nameof(ObjectExplorerVM));
            }

        }
        public DebuggerVM DebuggerVM { get; }
        public LogViewerVM LogViewerVM { get; }

        /// <summary>
        /// Passed to each ResultsViewerVM built in UpdateResultsVM.
        /// </summary>
        private readonly GeneralSettings pluginSettings;

        /// <summary>
        /// Rebuilt from the current script's Result when that script is selected and on every later
        /// Result change. Unlike ObjectExplorerVM, it keeps its last value when the selection moves
        /// to a non-script document or to null.
        /// </summary>
        public ResultsViewerVM ResultsViewerVM
        {
            get { return resultsViewerVM; }
            private set
            {
                resultsViewerVM = value;
                OnPropertyChanged(nameof(ResultsViewerVM));
            }

        }


        /// <summary>
        /// Resolves the navigation services, wires the document collection, stores services,
        /// subscribes to aggregator events and then builds the command set. Besides the public
        /// properties, only excelAccessor, projectsSource, eventAggregator and pluginSettings are
        /// kept in private fields for later use; the other dependencies go straight to the
        /// commands.
        /// </summary>
        public Workspace2(WindowService windowService, UIManager uiManager, IDialogService dialogService, IExcelAccessor excelAccessor, ProjectsSource projectsSource, QSLicenser licenser, EventAggregator eventAggregator, IDebuggerAPI debuggerAPI, IGptService gptService, GeneralSettings pluginSettings, LogViewerVM logViewerVM, DebuggerVM debuggerVM, ISyncRunner syncRunner, IUnityContainer container)
        {


            // force some assemblies to load
            container.Resolve<DocumentPositionsRegistry>();
            // This single instance is handed to both NavigateCommand objects built below, so
            // forward and backward navigation work on the same service.
            var navigationService = container.Resolve<EditorPositionNavigationService>();
            typeof(CsvDataContext).ToString();
            typeof(TabularGoogleSheets).ToString();
            typeof(TabularMonday).ToString();
            typeof(TabularAirtable).ToString();
            typeof(ConnectorApp).ToString();
            typeof(MailChimp.Net.MailChimpManager).ToString();
            typeof(MailChimpTabular<>).ToString();

            documents = new ObservableCollection<TxtFileItem>();
            // Subscribed before any document is added, so removing the last document always clears
            // CurrentDocument.
            documents.CollectionChanged += Documents_CollectionChanged;

            UIManager = uiManager;
            DialogService = dialogService;
            this.excelAccessor = excelAccessor;
            this.projectsSource = projectsSource;
            this.eventAggregator = eventAggregator;
            this.pluginSettings = pluginSettings;
            Container = container;
            DebuggerVM = debuggerVM;

            // The code explorer receives this workspace before Commands and the command properties
            // are assigned, so it must not use them during its own construction.
            CodeExplorerVM = new CodeExplorerVM(projectsSource, this, dialogService, windowService, syncRunner);

            LogViewerVM = logViewerVM;


            // Whoever sends RequestFocusLineEvent gets the target document opened and selected.
            // GoTo opens the item itself and then sends this same event, so this handler finds the
            // document already open and only reselects it, while other subscribers deal with the
            // line data.
            eventAggregator.Subscribe<ItemLineData>(UIEvents.RequestFocusLineEvent, e =>
            {
                OpenDocument(e.Item);
            });

            // Requires the current document to be an InteractiveScript, because the cast result is
            // used directly. The duplicate is opened and selected first. RunAsync is then started
            // without being awaited, so the handler returns while the script runs.
            eventAggregator.Subscribe<string>(RunAsDuplicateScriptRequested, text =>
            {

                var newScript = (CurrentDocument as InteractiveScript).Duplicate(text);
                OpenDocument(newScript);
                newScript.RunAsync();

            });

            // Starts RefreshCatalogAsync on each open script in turn. None of the returned tasks
            // is awaited here, so the refreshes can overlap.
            eventAggregator.Subscribe<object>(RefreshAllScriptsRequested, _ =>
            {
                foreach (var i in Documents.OfType<InteractiveScript>())
                {
                    i.RefreshCatalogAsync();
                }
            });

            // Each element both assigns a command property and adds the command to the array, so
            // assignments happen in the written order. ToggleConnectionCommand must stay after
            // DisconnectCommand and ReconnectCommand, because it receives their already-set
            // values. The two NavigateCommand entries differ only in the bool: false for forward
            // and true for backward.
            Commands = new

            RalneRaCommand[]
            {

                ConnectSQLiteCommand       = new ConnectSQLiteCommand      (this, projectsSource, licenser, dialogService),
                ConnectCSharpCommand       = new ConnectCSharpCommand      (this, projectsSource, licenser, dialogService),
                RunCommand                 = new RunCommand                (this,  dialogService),

                CancelScriptOperationCommand      = new CancelScriptOperationCommand (this,  dialogService),
                DuplicateScriptCommand     = new DuplicateScriptCommand (this,  dialogService),
                ShowSettingsCommand        = new ShowSettingsCommand       (windowService, dialogService),
                SaveDocumentCommand        = new SaveDocumentCommand       (this, dialogService),
                SaveAllDocumentsCommand    = new SaveAllDocumentsCommand   (this, dialogService),
                WriteResultsCommand        = new WriteResultsCommand       (this, excelAccessor, dialogService),

                ConfigureScriptCommand     = new ConfigureScriptCommand    (this,  windowService, dialogService),

                ReconnectCommand           = new ReconnectCommand          (this,  dialogService),
                DisconnectCommand          = new DisconnectCommand         (this,  dialogService),
                ToggleConnectionCommand    = new ToggleButtonCommand(DisconnectCommand, ReconnectCommand),

                ResetIDELayoutCommand      = new ResetIDELayoutCommand     (uiManager, dialogService),

                LeaveFeedbackCommand       = new LeaveFeedbackCommand      (dialogService),


                NextDocumentCommand        = new NextTabCommand   (this,  dialogService),
                PrevDocumentCommand        = new PrevTabCommand  (this,  dialogService),
                CloseDocumentCommand       = new CloseTabCommand  (this,  dialogService),


                InvokeAutocompleteCommand  = new InvokeAutocompleteCommand (this, eventAggregator, dialogService),
                InvokeGptCompleteCommand  = new InvokeGptCopilotCommand (this, gptService, dialogService, eventAggregator, licenser),
                GoToDefinitionCommand      = new GoToDefinitionCommand (this, eventAggregator, dialogService),
                FormatCommand              = new FormatCommand (this, eventAggregator, dialogService),

                OpenCodeFixesCommand       = new OpenCodeFixesCommand (this, eventAggregator, dialogService),

                ToggleBreakpointCommand    = new ToggleBreakpointCommand (this, eventAggregator, dialogService),

                ToggleLineCommentCommand   = new ToggleLineCommentCommand (this, eventAggregator, dialogService),

                RefreshSchemaCommand       = new RefreshSchemaCommand (this,  dialogService),

                ConnectSQLiteCustomCommand = new ConnectSQLiteCustomCommand (this, projectsSource,windowService, licenser, dialogService),
                ConnectCSharpCustomCommand = new ConnectCSharpCustomCommand   (this, projectsSource,windowService, licenser, dialogService),
                ConnectSQLServerCommand = new ConnectSQLServerCommand        (this, projectsSource,windowService, licenser, dialogService),
                ConnectPostgreSQLCommand = new ConnectPostgreSQLCommand       (this, projectsSource ,windowService, licenser, dialogService),
                ConnectMySQLCommand = new ConnectMySQLCommand (this, projectsSource, windowService, licenser, dialogService),
                ConnectOracleCommand = new ConnectOracleCommand (this, projectsSource, windowService, licenser, dialogService),
                ConnectSnowflakeCommand = new ConnectSnowflakeCommand (this, projectsSource, windowService, licenser, dialogService),
                ConnectODBCCommand = new ConnectOdbcCommand (this, projectsSource, windowService, licenser, dialogService),

                BuildCommand               = new BuildAndRunCommand       (this, dialogService),
                DebugCommand               = new BuildAndDebugCommand       (this, debuggerAPI, dialogService),
                RestorePackagesCommand       = new RestorePackagesCommand       (this, dialogService),
                PublishPackageCommand       = new PublishPackageCommand       (this, windowService, dialogService),
                ManagePackagesCommand       = new ManagePackagesCommand       (this, windowService, dialogService),


                ActivateLicenseCommand     = new ActivateLicenseCommand    (licenser, dialogService),
                UpdateCommand              = new UpdateCommand(container.Resolve<IDE.Library.Services.QSDeploymentServiceClient>(), windowService),
                DetachCommand               = new DetachCommand(debuggerVM, dialogService),
                BreakCommand               = new BreakCommand(debuggerVM, dialogService),
                ContinueCommand               = new ContinueCommand(debuggerVM, dialogService),
                StepOverCommand               = new StepOverCommand(debuggerVM, dialogService),
                StepOutCommand               = new StepOutCommand(debuggerVM, dialogService),
                StepIntoCommand               = new StepIntoCommand(debuggerVM, dialogService),
                StopOnExceptionsCommand               = new StopOnExceptionsCommand(debuggerVM, dialogService),

                NavigateForwardCommand     = new NavigateCommand (navigationService, false, dialogService),
                NavigateBackwardCommand    = new NavigateCommand (navigationService, true,  dialogService),

            };


            // The subset of connect commands offered in a dropdown. The plain SQLite and C#
            // connect commands, Oracle and Snowflake are created above but are not listed here.
            DropdownCommands = new List<RalneRaCommand>() { ConnectSQLServerCommand, ConnectPostgreSQLCommand, ConnectMySQLCommand, ConnectSQLiteCustomCommand, ConnectCSharpCustomCommand, ConnectODBCCommand };
        }

        /// <summary>
        /// Opens and selects the item before sending the event, so the line request reaches
        /// subscribers while that document is current.
        /// </summary>
        internal void GoTo(ItemLineData itemLineData)
        {
            OpenDocument(itemLineData.Item);
            eventAggregator.Send(UIEvents.RequestFocusLineEvent, itemLineData);
        }

        /// <summary>
        /// Single throws InvalidOperationException when no command matches or more than one does.
        /// OfType also matches subclasses. NavigateCommand appears twice, so
        /// GetCommand&lt;NavigateCommand&gt;() needs the predicate overload to pick forward or
        /// backward.
        /// </summary>
        public T GetCommand<T>() where T : RalneRaCommand
        {
            return GetCommand<T>(_ => true);
        }
        public T GetCommand<T>(Func<T, bool> predicate) where T : RalneRaCommand
        {
            return Commands.OfType<T>().Single(predicate);
        }

        /// <summary>
        /// Only the empty case is acted on. Once the last document is gone, the selection is set to
        /// null, and through the CurrentDocument setter that also sets ObjectExplorerVM to null.
        /// </summary>
        void Documents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (documents.Count == 0)
                CurrentDocument = null;
        }

        public IEnumerable<TxtFileItem> Documents => documents;

        public TxtFileItem CurrentDocument
        {
            get { return currentDocument; }
            set
            {
                // Reassigning the current document does nothing, so the existing explorer and
                // results models survive repeated OpenDocument calls for a document that is
                // already open.
                if (currentDocument != value)
                {
                    currentDocument = value;
                    OnPropertyChanged(() => CurrentDocument);
                    CurrentDocumentChanged?.Invoke(this, EventArgs.Empty);
                    // Listeners of PropertyChanged and CurrentDocumentChanged run before the
                    // explorer and results models are replaced, so they still see the previous
                    // instances. A script gets a fresh ObjectExplorerVM and a ResultsViewerVM
                    // built from its current Result; any other value only clears the explorer.
                    if (CurrentDocument is InteractiveScript scr)
                    {
                        ObjectExplorerVM = new ObjectExplorerVM(scr, DialogService, excelAccessor, eventAggregator);
                        UpdateResultsVM(scr);
                    }
                    else
                        ObjectExplorerVM = null;
                }
            }
        }


        /// <summary>
        /// Precondition: CurrentDocument is not null, which is what CanCloseDocument reports. The
        /// document is then unsubscribed, removed and closed through RemoveDocument.
        /// </summary>
        public void CloseDocument()
        {
            RemoveDocument(CurrentDocument);
        }

        public bool CanCloseDocument()
        {
            return CurrentDocument != null;
        }


        /// <summary>
        /// Searches only AppProjectBase projects, matched by Name, then asks the matching project
        /// for an item of type T at filePath. The two lookups are chained through the Option
        /// helpers rather than through null checks.
        /// </summary>
        public Option<T> TryFindDocument<T>(string projectName, string filePath) where T : ProjectItem
        {
            return projectsSource.GetAllProjects().OfType<AppProjectBase>().SingleOptional(p => p.Name == projectName)
                .MapOptional(p => p.TryGetItem<T>(filePath));
        }


        /// <summary>
        /// For a document that is already open, this skips adding, subscribing and Open, and only
        /// selects it; that check keeps each handler attached once. Open runs before the document
        /// becomes current, so selection listeners see an opened document.
        /// </summary>
        public void OpenDocument(TxtFileItem doc)
        {
            if (documents.Contains(doc) == false)
            {
                documents.Add(doc);
                doc.PropertyChanged += Doc_PropertyChanged;
                doc.Closed += Doc_Closed;
                doc.Open();


            }
            CurrentDocument = doc;
        }

        /// <summary>
        /// Brings the window up through UIManager.Show before anything else. Unlike OpenDocument,
        /// it selects a new document before calling Open. The body has no await, so the returned
        /// Task has already completed when the method returns.
        /// </summary>
        public async Task OpenDocumentAsync(TxtFileItem doc)
        {
            UIManager.Show(this);
            if (documents.Contains(doc) == false)
            {
                documents.Add(doc);
                doc.PropertyChanged += Doc_PropertyChanged;
                doc.Closed += Doc_Closed;

                CurrentDocument = doc;
                doc.Open();
            }
            else
            {
                CurrentDocument = doc;
            }
        }


        /// <summary>
        /// Forwards changes only from the current document. A Result change on a background script
        /// is ignored here; it is picked up when that script is selected, because the
        /// CurrentDocument setter rebuilds the results model.
        /// </summary>
        void Doc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == CurrentDocument)
            {
                CurrentDocumentPropertyChanged?.Invoke(sender, e);

                if (CurrentDocument is InteractiveScript scr && e.PropertyName == nameof(scr.Result))
                {
                    UpdateResultsVM(scr);
                }
            }
        }

        /// <summary>
        /// Builds a new results model each time instead of updating the existing one. The private
        /// setter raises PropertyChanged so the results pane rebinds.
        /// </summary>
        void UpdateResultsVM(InteractiveScript scr)
        {
            ResultsViewerVM = new ResultsViewerVM(scr.Result, pluginSettings, excelAccessor);
        }

        /// <summary>
        /// Handles a document that raises Closed on its own, removing it from the open list through
        /// the same path CloseDocument uses.
        /// </summary>
        void Doc_Closed(object sender, EventArgs e)
        {
            RemoveDocument(sender as TxtFileItem);
        }

        void RemoveDocument(TxtFileItem doc)
        {
            // Handlers are detached before Close is called. If Close raises Closed, Doc_Closed no
            // longer runs, so RemoveDocument is not entered a second time for the same document.
            doc.Closed -= Doc_Closed;
            doc.PropertyChanged -= Doc_PropertyChanged;
            // Removing from the collection fires Documents_CollectionChanged, which clears the
            // selection when this was the last document.
            documents.Remove(doc);
            doc.Close();
        }


    }


}
