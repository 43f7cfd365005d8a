using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.Scripting.Common;
using RalneRa.Tools;
using Torbenex;
using Torbenex.Client;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// A script the IDE runs against the project's data context (and, for the SQL scripts, a database): it connects, loads the catalog
    /// that the object explorer shows, runs the selected text (or all of it) and keeps the result.
    /// </summary>
    public abstract class InteractiveScript : CodeFile
    {
        private static readonly ILogger logger = LogManager.GetLogger(nameof(InteractiveScript));

        private readonly IDataContextService dataContextService;
        private readonly ILicenseManager licenseManager;
        private CancellationTokenSource cancellation;
        private ScriptState state = ScriptState.Disconnected;
        private IEnumerable<CatalogItemBase> catalog;
        private ExecutionInfo2 result;

        protected InteractiveScript(IProject project, IDataContextService dataContextService, ILicenseManager licenseManager, string path) : base(project, path)
        {
            this.dataContextService = dataContextService;
            this.licenseManager = licenseManager;
            TableFilter = GetDefaultTableFilter();
        }

        public ScriptState State
        {
            get => state;
            private set { state = value; OnPropertyChanged(nameof(State)); }
        }

        public IEnumerable<CatalogItemBase> Catalog
        {
            get => catalog;
            protected set { catalog = value; OnPropertyChanged(nameof(Catalog)); }
        }

        public ExecutionInfo2 Result
        {
            get => result;
            private set { result = value; OnPropertyChanged(nameof(Result)); }
        }

        /// <summary>
        /// The project's data context as the script sees it: the tables that <see cref="TableFilter"/> lets through, and the variables.
        /// </summary>
        public FilteredDataContext Context { get; private set; }

        public TablesFilter TableFilter { get; set; }

        public bool IncludeHiddenColumns { get; set; }

        /// <summary>
        /// A script that is not saved in the project (yet).
        /// </summary>
        public bool IsTransient => Path == null;

        protected abstract Feature RequiredFeature { get; }

        public abstract IdentifierService IdentifierService { get; }

        public abstract string ConnectionName { get; }

        public abstract string GetFileExtension();

        public abstract string GetFileNameTemplate();

        public abstract string TopNRowsCommand(string tableName, int rowsToTake);

        protected virtual TablesFilter GetDefaultTableFilter() => new TablesFilter("");

        protected abstract InteractiveScript CreateDuplicate();

        protected abstract Task DoConnectAsync(CancellationToken cancellationToken);

        protected abstract void DoDisconnect();

        protected abstract Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken);

        protected abstract Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken);

        protected virtual void OnSchemaChanged() => RefreshCatalogAsync();

        public override void Open()
        {
            base.Open();
            if (State.IsDisconnected)
                ConnectAsync().ContinueWith(t => logger.Error(t.Exception, $"Failed to connect {ConnectionName}"), TaskContinuationOptions.OnlyOnFaulted);
        }

        public override void Close()
        {
            base.Close();
            Disconnect();
        }

        public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            State = ScriptState.Connecting;
            try
            {
                Context = new FilteredDataContext(await dataContextService.GetDataContextAsync(cancellationToken), TableFilter.IsIncluded);
                Context.SchemaChanged += Context_SchemaChanged;
                await DoConnectAsync(cancellationToken);
                await RefreshCatalogAsync(cancellationToken);
            }
            catch
            {
                Disconnect();
                throw;
            }
            State = ScriptState.Ready;
        }

        public void Disconnect()
        {
            if (State.IsDisconnected)
                return;
            DoDisconnect();
            if (Context != null)
                Context.SchemaChanged -= Context_SchemaChanged;
            Catalog = null;
            State = ScriptState.Disconnected;
        }

        private void Context_SchemaChanged(object sender, SchemaChangedEventArgs e) => OnSchemaChanged();

        public async Task RefreshCatalogAsync(CancellationToken cancellationToken = default)
        {
            if (!State.IsDisconnected)
                Catalog = (await LoadCatalogAsync(cancellationToken)).ToList();
        }

        /// <summary>
        /// Reads the data context's schema again (tables added to or removed from the workbook), then the catalog.
        /// </summary>
        public async Task RefreshContextAsync()
        {
            await Context.RefreshAsync(CancellationToken.None);
            await RefreshCatalogAsync();
        }

        /// <summary>
        /// Drops what the script's data context holds of a table, so that the next run reads it again.
        /// </summary>
        public Task ReloadTableAsync(string tableName)
        {
            var table = Context.GetTable(tableName);
            table.Reset();
            return table.EnsureLoadedAsync(TabularLoadScope.Full, new CancellationProgressObserver(CancellationToken.None));
        }

        /// <summary>
        /// The project's data context, whose tables the script may choose from.
        /// </summary>
        public Task<IDataContext> GetVisibleDataContextAsync() => dataContextService.GetDataContextAsync(CancellationToken.None);

        /// <summary>
        /// Runs the selected text, or the whole script, and keeps its result; errors in the script become the file's errors.
        /// </summary>
        public async Task RunAsync()
        {
            licenseManager.EnsureAccess(RequiredFeature);
            if (State.IsDisconnected)
                await ConnectAsync();

            var query = SelectionLength > 0 ? Contents.Substring(SelectionStart, SelectionLength) : Contents;
            cancellation = new CancellationTokenSource();
            State = ScriptState.Running;
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var data = await ExecuteAsync(query, cancellation.Token);
                Errors = Enumerable.Empty<CodeFileErrorInfo>();
                Result = new ExecutionInfo2(data, $"{data?.Rows.Count ?? 0} rows ({stopwatch.Elapsed.TotalSeconds:0.###} s)");
            }
            catch (DocumentProcessingException e)
            {
                Errors = e.Errors;
                e.Errors.ForEach(error => logger.Error(error.GetFormattedMessage(), error));
                Result = new ExecutionInfo2(null, e.Message);
            }
            catch (OperationCanceledException)
            {
                Result = new ExecutionInfo2(null, "Cancelled");
            }
            catch (Exception e)
            {
                logger.Error(e, $"Failed to run {Name}");
                Result = new ExecutionInfo2(null, e.InnermostException().Message);
            }
            finally
            {
                cancellation.Dispose();
                cancellation = null;
                if (!State.IsDisconnected)
                    State = ScriptState.Ready;
            }
        }

        public void Cancel() => cancellation?.Cancel();

        /// <summary>
        /// A new (unsaved) script with the given text and this script's settings, on the same connection while this one is connected.
        /// </summary>
        public InteractiveScript Duplicate(string contents)
        {
            var duplicate = CreateDuplicate();
            duplicate.TableFilter = TableFilter;
            duplicate.IncludeHiddenColumns = IncludeHiddenColumns;
            duplicate.Contents = contents;
            if (!State.IsDisconnected && duplicate.State.IsDisconnected)
            {
                duplicate.Context = Context;
                duplicate.Catalog = Catalog;
                duplicate.State = ScriptState.Ready;
            }
            return duplicate;
        }

        /// <summary>
        /// Saves the script (a new one, or a copy) in the project at the given path.
        /// </summary>
        public void SaveAs(string path)
        {
            Path = path;
            Save();
        }

        protected IEnumerable<CatalogItemBase> GetContextItems(string prefix = "", Func<string, string> processName = null)
        {
            return Context.Tables
                .Select(t => (CatalogItemBase)new TableImportedInfo(prefix, processName == null ? t.Name : processName(t.Name),
                    t.Columns.Where(c => IncludeHiddenColumns || !c.IsHidden).Select(c => new ColumnInfo(c.Name, c.DataType.Name, c.IsHidden))))
                .Concat(Context.Variables.Select(v => new VariableInfo(v.Name, v.Type)))
                .ToList();
        }
    }
}
