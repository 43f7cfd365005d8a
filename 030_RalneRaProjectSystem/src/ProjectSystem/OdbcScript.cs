/*
 * Provides the ODBC kind of SQL script project item, and the loader that creates one for each
 * .odbs path. OdbcScript fills in the ODBC-specific parts of SQLScriptBase. It builds its engine
 * with OdbcEngineBuilder from the project's configured connection strings and the credentials
 * strategy. It builds its table and view catalog from the schema collections of the engine's
 * connection. OdbcScriptLoader passes the services it receives to every OdbcScript it creates, and
 * gives its base the .odbs extension and the builder type. Loading the catalog reads
 * this.Engine.Connection, so an engine must exist before that step runs.
 */
namespace RalneRa.ProjectSystem
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Security.Policy;
    using System.Threading;
    using System.Threading.Tasks;
    using Apps.Contract;
    using ColorCode.Styling;
    using Engines;
    using Torbenex.Client;
    using Lang.SQLite;
    using NLog;
    using NuGet;
    using RalneRa.Apps;
    using RalneRa.Data;
    using RalneRa.Data.Workbook;
    using RalneRa.ProjectSystem.ProjectServices;
    using RalneRa.Tools;
    using Tools.Excel;

    public class OdbcScript : SQLScriptBase
    {
        private readonly ISQLCodeSettings settings;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        /// <summary>
        /// Shared with OdbcScriptLoader, so files the loader recognises and files a script reports
        /// through GetFileExtension use the same extension.
        /// </summary>
        public const string FileExtension = "odbs";
        protected override string SqlDialect => "ODBC";
        public static string NameTemplate => @"ODBC query {0}.odbs";

        public override string ConnectionStringCategory => "ODBC";
        public override IdentifierService IdentifierService => OdbcEngine.IdentifierService;

        /// <summary>
        /// Falls back to a fixed label while Engine is null, for example before an engine has been
        /// built.
        /// </summary>
        public override string ConnectionName => this.Engine?.DisplayName ?? "ODBC connection";
        public OdbcScript(ISQLCodeSettings settings, IProject project, IDataContextService dataContextService,
            ICredentialsResolutionStrategy credentialsResolutionStrategy, ILicenseManager licenseManager,
            string path = null)
            : base(settings, project, dataContextService, licenseManager, path)
        {
            this.settings = settings;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
        }

        /// <summary>
        /// Any caller asking for a top-N query on an ODBC script gets a NotSupportedException, so
        /// callers must not depend on this command for this script type.
        /// </summary>
        public override string TopNRowsCommand(string tableName, int rowsToTake)
        {
            throw new System.NotSupportedException("Top N rows command is not supported for ODBC connections.");
        }

        /// <summary>
        /// The copy gets the same settings, project and services but no path, so it is not tied to
        /// this script's file.
        /// </summary>
        protected override SQLScriptBase CreateNewInstance()
        {
            return new OdbcScript(this.settings, this.Project, this.dataContextService,
                this.credentialsResolutionStrategy, this.licenseManager);
        }

        /// <summary>
        /// Reads the project configuration with GetConfiguration(false) and selects the connection
        /// string named by ConnectionStringName. Hidden columns are included only when
        /// IncludeHiddenColumns is set on this script.
        /// </summary>
        protected override async Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken)
        {
            return await new OdbcEngineBuilder(this.Project.ConfigFile.GetConfiguration(false).ConnectionStrings, this.credentialsResolutionStrategy)
                .WithConnectionStringName(this.ConnectionStringName)
                .WithIncludeHiddenColumns(this.IncludeHiddenColumns)
                .BuildAsync(cancellationToken);
        }

        /// <summary>
        /// RecordErrors is turned off on the analyzer this script uses.
        /// </summary>
        protected override IAnalyzer GetAnalyzer(ISQLCodeSettings settings)
        {
            return new SQLiteAnalyzer(settings)
            {
                RecordErrors = false
            };
        }

        public override void Format()
        {
        }
        /// <summary>
        /// Builds one TableInfo per row of the Tables collection and one ViewInfo per row of the
        /// Views collection. Each item's columns come from the Columns collection. Any exception in
        /// this process is replaced by an ApplicationException with a fixed message.
        /// </summary>
        private IEnumerable<CatalogItemBase> LoadCatalog() {
           

            try
            {
                
                // All three schema collections are fetched before any item is built, so one
                // Columns table serves both tables and views.
                var columnsRows = this.Engine.Connection.GetSchema("Columns");
                var tablesRows = this.Engine.Connection.GetSchema("Tables");
                var viewsRows = this.Engine.Connection.GetSchema("Views");

                //Tables
                var tablesItems = new List<TableInfo>();
                foreach (DataRow dr in tablesRows.Rows)
                {
                    var name = (string)dr["TABLE_NAME"];
                    var schema = string.Empty;
                    // The schema stays empty when reading TABLE_SCHEM throws, for example when the
                    // column is missing or holds DBNull.
                    try
                    {
                        schema = (string)dr["TABLE_SCHEM"];
                    }
                    catch { }
                    var itemChildren = new List<ColumnInfo>();
                    // Columns are matched to the item by TABLE_NAME alone. For example, Columns
                    // rows (Orders, Id, INTEGER) and (Orders, Date, DATE) give Orders two
                    // ColumnInfo children, Id and Date, in that order.
                    foreach (DataRow ic in columnsRows.Rows)
                    {
                        if ((string)ic["TABLE_NAME"] == name)
                        {
                            itemChildren.Add(new ColumnInfo((string)ic["COLUMN_NAME"], (string)ic["TYPE_NAME"]));
                        }
                    }

                    // The third argument is passed as null for tables; ViewInfo takes no such
                    // argument.
                    tablesItems.Add(new TableInfo(
                  schema,
                  name,
                  null,
                  itemChildren.ToArray()
                  ));
                }

                List<ViewInfo> viewsItems = new List<ViewInfo>();
                foreach (DataRow dr in viewsRows.Rows)
                {
                    var name = (string)dr["TABLE_NAME"];
                    var schema = string.Empty;
                    try
                    {
                        schema = (string)dr["TABLE_SCHEM"];
                    }
                    catch { }

                    var itemChildren = new List<ColumnInfo>();
                    foreach (DataRow ic in columnsRows.Rows)
                    {
                        if ((string)ic["TABLE_NAME"] == name)
                        {
                            itemChildren.Add(new ColumnInfo((string)ic["COLUMN_NAME"], (string)ic["TYPE_NAME"]));
                        }
                    }

                    viewsItems.Add(new ViewInfo(
                            schema,
                            name,
                      
                        itemChildren.ToArray()
                        ));
                }
                // Tables come first and views follow, combined with Union.
                return tablesItems.OfType<CatalogItemBase>().Union(viewsItems);
            }
            catch { throw new System.ApplicationException("Failed to load catalog."); }

        }

        /// <summary>
        /// Runs the synchronous schema queries on a thread-pool thread. The token only stops the
        /// task if it is cancelled before the task starts.
        /// </summary>
        protected override async Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
        {
            return await Task.Run(() => LoadCatalog(), cancellationToken); 
        }

        public override string GetFileExtension()
        {
            return FileExtension;
        }

        public override string GetFileNameTemplate()
        {
            return NameTemplate;
        }
    }

    /// <summary>
    /// Creates OdbcScript items for files with the .odbs extension.
    /// </summary>
    internal class OdbcScriptLoader : SQLScriptLoaderBase
    {
        private readonly ProjectWithScripting project;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        private readonly ISQLCodeSettings sqlCodeSettings;

        public OdbcScriptLoader(ProjectWithScripting module, IDataContextService dataContextService,
            ICredentialsResolutionStrategy credentialsResolutionStrategy, Jot.Tracker tracker,
            Func<ITemplateProvider> templateProviderGetter, ILicenseManager licenseManager, ISQLCodeSettings sqlCodeSettings)
            : base(module, tracker, templateProviderGetter, licenseManager)
        {
            this.project = module;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
            this.sqlCodeSettings = sqlCodeSettings;
        }

        protected override string FileExtension => OdbcScript.FileExtension;

        /// <summary>
        /// Creates each item with the path it is given, and with the services this loader was
        /// constructed with.
        /// </summary>
        protected override ProjectItem CreateItem(string path)
        {
            return new OdbcScript(this.sqlCodeSettings, this.project, this.dataContextService, this.credentialsResolutionStrategy, this.licenseManager, path);
        }

        protected override Type EngineBuilderType => typeof(OdbcEngineBuilder);
    }





}
