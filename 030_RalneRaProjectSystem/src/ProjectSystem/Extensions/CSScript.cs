/*
 * Runs C# interactive queries against the project's data context and exposes the context's
 * generated strong types as the script globals. Connecting subscribes to data-context and schema
 * change events and builds the globals once. Each later event starts a rebuild in the background
 * and stores its task, and every query execution awaits that task first. A successful run calls
 * SaveChanges on the context, a cancelled run resets tables with pending changes, and
 * disconnecting removes the handlers added on connect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torbenex;
using Torbenex.Client;
using RalneRa.Data;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.Tools;
using Unity;
using Microsoft.CodeAnalysis;
using NLog;
using RalneRa.Apps;

namespace RalneRa.ProjectSystem
{
    public class CSScript : CSScriptBase
    {
        private static ILogger logger = LogManager.GetLogger("CSScript");

        static CSScript()
        {
            // Subscribes once for the type and logs each arriving debug item, writing "{null}"
            // when the item is null.
            DebugHelpers.LogItemArrived += e => logger.Info(e == null ? "{null}" : e.ToString());
        }

        public const string FileExtension = "csi";
        public static readonly string NameTemplate = "New script {0}.csi";
        private readonly IReferencesCollection referencesCollection;
        private readonly ITypesGeneratorService typesGeneratorService;
        private readonly IDataContextService dataContextService;
        private readonly IShadowFileAccessor shadowFileAccessor;
        private readonly IProjectAssemblyLoader assemblyLoader;
        private readonly IUnityContainer unityContainer;
        private readonly ILicenseManager licenseManager;
        /// <summary>
        /// Stays a plain object until UpdateGlobals replaces it with the wrapped context types.
        /// </summary>
        private object globals = new object();
        /// <summary>
        /// Starts completed so that a query run before any change event does not wait.
        /// </summary>
        private Task updateTypesTask = Task.CompletedTask;

        public CSScript(
            IProject project,
            IReferencesCollection referencesCollection, 
            ITypesGeneratorService typesGeneratorService, 
            IDataContextService dataContextService,
            IShadowFileAccessor shadowFileAccessor, 
            IProjectAssemblyLoader assemblyLoader,
            IUnityContainer unityContainer,
            ILicenseManager licenseManager,
            string path = null) : base(project, referencesCollection, dataContextService, shadowFileAccessor, assemblyLoader, unityContainer, licenseManager,path)
        {
            IncludeHiddenColumns = true;
            this.referencesCollection = referencesCollection;
            this.typesGeneratorService = typesGeneratorService;
            this.dataContextService = dataContextService;
            this.shadowFileAccessor = shadowFileAccessor;
            this.assemblyLoader = assemblyLoader;
            this.unityContainer = unityContainer;
            this.licenseManager = licenseManager;
        }

        protected override Feature RequiredFeature => Features.CSScripting;

        protected override TablesFilter GetDefaultTableFilter() => TablesFilter.AllowAll;

        public override string GetFileExtension() => FileExtension;

        public override string GetFileNameTemplate() => NameTemplate;

        protected override async Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
        {
            // Waits for a pending globals rebuild started by a change event, so the query compiles
            // against the current context types rather than stale ones.
            await updateTypesTask.CancelOn(cancellationToken);
            return await base.ExecuteAsync(query, cancellationToken);
        }

        protected override async Task DoConnectAsync(CancellationToken cancellationToken)
        {
            // The base connection is set up before subscribing, and the first globals build is
            // awaited here, unlike the rebuilds that change events trigger.
            await base.DoConnectAsync(cancellationToken);
            dataContextService.DataContextChanged += Project_ContextTypesGenerated;
            dataContextService.SchemaChanged += Project_ContextTypesGenerated;
            await UpdateGlobals(cancellationToken);
        }

        void Project_ContextTypesGenerated(object sender, EventArgs e)
        {
            // An event handler has no token, so the rebuild runs uncancellable; the task is not
            // awaited here but stored for ExecuteAsync to await before the next query.
            updateTypesTask = UpdateGlobals(CancellationToken.None);
        }

        protected override InteractiveScript CreateDuplicate()
        {
            var dupe = new CSScript(Project, referencesCollection, typesGeneratorService, dataContextService,
                shadowFileAccessor, assemblyLoader, unityContainer, licenseManager);
            // The copy connects only when this script is connected, and the connect is started
            // without waiting for it to finish.
            if (!State.IsDisconnected)
                dupe.ConnectAsync();
            return dupe;
        }

        protected override Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult<IEnumerable<CatalogItemBase>>(GetContextItems("", null));
        }

        protected override void DoDisconnect()
        {
            base.DoDisconnect();
            // Mirrors the subscriptions in DoConnectAsync; without this, a reconnect would add the
            // handler twice and rebuild the globals twice per event.
            dataContextService.DataContextChanged -= Project_ContextTypesGenerated;
            dataContextService.SchemaChanged -= Project_ContextTypesGenerated;
        }

        /// <summary>
        /// For tableName "Orders" and rowsToTake 10 this yields "Orders.Take(10)".
        /// </summary>
        public override string TopNRowsCommand(string tableName, int rowsToTake) => $"{tableName}.Take({rowsToTake})";

        public override string ConnectionName => "C# interactive query";

        private async Task UpdateGlobals(CancellationToken cancellationToken)
        {
            // Globals are replaced only after the types arrive, and CreateProject runs after the
            // new globals are stored.
            var types = await 
                typesGeneratorService.GetContextStrongTypesAsync(cancellationToken);
            globals = 
                 types.Wrap(Context, unityContainer);
            CreateProject();
        }

        protected override object GetGlobals()
        {
            return globals;
        }

        protected override void OnExecuted(object res)
        {
            // Runs after a successful execution, so changes a script made through the context are
            // passed to SaveChanges.
            Context.SaveChanges();
        }

        protected override void OnCancelled()
        {
            // Only tables whose Diff reports changes are reset, undoing what a cancelled script
            // left pending.
            Context.Tables.Where(t => t.Diff.HasChanges())
                .ForEach(t => t.Reset());
        }
    }
}
