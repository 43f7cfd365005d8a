/*
 * Provides MySQL support for SQL script items in a project. The script type defines the dialect,
 * file extension, naming template and connection-string category. It builds its engine from the
 * project's configured connection strings and fills its catalog by running two INFORMATION_SCHEMA
 * queries against the connection's current database, then folding the rows into table, view,
 * procedure and scalar-function entries. The loader turns each file with the same extension into a
 * script, handing it the dependencies it holds.
 */
namespace RalneRa.ProjectSystem
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Reflection;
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

    /// <summary>
    /// A SQL script bound to a MySQL connection; the shared script lifecycle lives in
    /// SQLScriptBase, and this type supplies the MySQL-specific pieces.
    /// </summary>
    public class MySQLScript : SQLScriptBase
    {
        public const string FileExtension = "mys";
        /// <summary>
        /// These dependencies are kept so that CreateNewInstance can build a sibling script with
        /// the same settings and services.
        /// </summary>
        private readonly ISQLCodeSettings settings;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        protected override string SqlDialect => "MySQL";
        public static string NameTemplate => @"MySQL query {0}.mys";

        public override string ConnectionStringCategory => "MySQL";
        public override IdentifierService IdentifierService => MySqlEngine.IdentifierService;

        public MySQLScript(ISQLCodeSettings settings, IProject project, IDataContextService dataContextService,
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
        /// The copy is built without a path argument, so it starts with the constructor's default
        /// path of null.
        /// </summary>
        protected override SQLScriptBase CreateNewInstance()
        {
            return new MySQLScript(this.settings, this.Project, this.dataContextService,
                this.credentialsResolutionStrategy, this.licenseManager);
        }

        /// <summary>
        /// The table name is inserted verbatim, so callers pass it already quoted if needed; for
        /// example ("t", 10) gives "select * from t limit 10".
        /// </summary>
        public override string TopNRowsCommand(string tableName, int rowsToTake)
        {
            return $"select * from {tableName} limit {rowsToTake}";
        }

        /// <summary>
        /// Adds the two driver assemblies to whatever the base requires; Union drops any name the
        /// base already lists.
        /// </summary>
        public override HashSet<string> RequiredReferences =>
            (HashSet<string>) base.RequiredReferences.Union(new[] {"MySql.Data.dll", "Renci.SshNet.dll"}).ToHashSet();


        /// <summary>
        /// Error recording is switched off on the analyzer built for this script.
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
        /// Falls back to a fixed label while no engine exists yet.
        /// </summary>
        public override string ConnectionName => this.Engine?.DisplayName ?? "MySQL connection";

        protected override async Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
        {
            // The join yields one row per column, so a table with three columns appears three
            // times; DATABASE() limits it to the connection's current schema.
            string tablesViewsQuery = @"SELECT t.table_name, table_rows, t.table_type, c.column_name, c.data_type FROM INFORMATION_SCHEMA.TABLES t inner join information_schema.columns c on c.table_schema=t.table_schema and t.table_name=c.table_name WHERE t.TABLE_SCHEMA = DATABASE();";
            // The left join keeps routines that have no parameters as a single row with null
            // parameter fields, and the ordering keeps each routine's parameters in declared
            // order.
            var functionsProceduresQuery = "select rt.specific_name, rt.routine_type, rt.data_type as RETURN_TYPE, parameter_name, par.data_type from INFORMATION_SCHEMA.ROUTINES rt left join INFORMATION_SCHEMA.PARAMETERS par on rt.routine_schema = par.specific_schema and rt.specific_name = par.specific_name where rt.routine_schema = DATABASE() order by rt.specific_name, par.ordinal_position;";
            
            

            // The two queries run one after the other, each awaited before the next starts.
            var tablesViewsData = await Engine.ExecuteAsync(tablesViewsQuery, cancellationToken);
            var functionsProceduresData = await this.ExecuteAsync(functionsProceduresQuery, cancellationToken);

            return ProcessCatalogData(tablesViewsData, functionsProceduresData);
        }
        private IEnumerable<CatalogItemBase> ProcessCatalogData(ITabular tablesViewsData,
    ITabular functionsProceduresData)
        {
            // Rows are copied into an array first, so the three passes below iterate the
            // materialized data rather than the source again; a null table_rows is read as 0.
            var dataCatalog = tablesViewsData.Select(dr => new
            {
                Name = dr.Get("table_name").ToString(),
                ObjType = dr.Get("table_type").ToString(),
                Column = dr.Get("column_name").ToString(),
                ColumnType = dr.Get("data_type").ToString(),
                RowCount = Convert.ToInt64(dr.Get("table_rows") ?? 0)
            }).ToArray();

            // Comparison is on the upper-cased type, so case in table_type does not matter; the
            // three rows of a three-column table group into one TableInfo holding three ColumnInfo
            // entries.
            var tables = dataCatalog
                .Where(i=>i.ObjType.ToUpper() == "BASE TABLE")
                .GroupBy(i => new { i.Name, i.RowCount })
                .Select(ig => new TableInfo(
                    "", 
                    ig.Key.Name,
                    ig.Key.RowCount,
                    ig.Select(i => new ColumnInfo(i.Column, i.ColumnType)).ToArray()));
            // Views are grouped the same way but only keep name and columns; their row count is
            // not passed on.
            var views = dataCatalog
                .Where(i => i.ObjType.ToUpper() == "VIEW")
                .GroupBy(i => new { i.Name, i.RowCount })
                .Select(ig => new ViewInfo("", ig.Key.Name,
                    ig.Select(i => new ColumnInfo(i.Column, i.ColumnType)).ToArray()));

            //Stored procedures and functions

            var sqlCatalog = functionsProceduresData.Select(dr => new
            {
                Name = dr.Get("SPECIFIC_NAME").ToString(),
                ObjType = dr.Get("ROUTINE_TYPE").ToString(),
                ReturnType = dr.Get("RETURN_TYPE").ToString(),
                Parameter = dr.Get("PARAMETER_NAME")?.ToString(),
                DataType = dr.Get("DATA_TYPE")?.ToString()
            }).ToArray();
            // The null-parameter filter means a procedure without parameters, which arrives as one
            // row with null parameter fields, ends up with an empty parameter list.
            var storedProcedures = sqlCatalog.Where(i=>i.ObjType.ToUpper() == "PROCEDURE").GroupBy(i => new {i.Name}).Select(ig => new StoredProcedureInfo(
                "",
                ig.Key.Name,
                ig.Where(i => i.Parameter != null).Select(i => new ParameterInfo(i.Parameter, i.DataType)).ToArray()));

            // The return type is read from the group's first row, since every row of one routine
            // carries the same RETURN_TYPE; the result column is named "result_" plus the function
            // name.
            var scalarFunctions = sqlCatalog.Where(i => i.ObjType.ToUpper() == "FUNCTION").GroupBy(i => new { i.Name })
                .Select(ig => new FunctionScalar(
                    "",
                    ig.Key.Name,
                    ig.Select(i => new ParameterInfo(i.Parameter, i.DataType)).ToArray(),
                    new ColumnInfo("result_"+ig.Key.Name, ig.First().ReturnType)) 
                );

            // Context items come first, and each Union drops items equal to one already yielded
            // under their default equality.
            return GetContextItems(string.Empty).Union(tables).Union(views).Union(scalarFunctions).Union(storedProcedures).ToArray();
        }



        protected override async Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken)
        {
            // The builder reads the project's connection strings, picks the one named by this
            // script, and honours the hidden-columns setting before connecting.
            return await new MySqlEngineBuilder(this.Project.ConfigFile.GetConfiguration(false).ConnectionStrings, this.credentialsResolutionStrategy)
                .WithConnectionStringName(this.ConnectionStringName)
                .WithIncludeHiddenColumns(this.IncludeHiddenColumns)
                .BuildAsync(cancellationToken);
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
    /// Creates MySQL scripts for project files with the .mys extension, passing its stored
    /// dependencies to each new item.
    /// </summary>
    internal class MySQLScriptLoader : SQLScriptLoaderBase
    {
        private readonly ProjectWithScripting module;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        private readonly ISQLCodeSettings sqlCodeSettings;

        public MySQLScriptLoader(ProjectWithScripting module, IDataContextService dataContextService,
            ICredentialsResolutionStrategy credentialsResolutionStrategy, Jot.Tracker tracker,
            Func<ITemplateProvider> templateProviderGetter, ILicenseManager licenseManager, ISQLCodeSettings sqlCodeSettings)
            : base(module, tracker, templateProviderGetter, licenseManager)
        {
            this.module = module;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
            this.sqlCodeSettings = sqlCodeSettings;
        }

        protected override string FileExtension => MySQLScript.FileExtension;

        /// <summary>
        /// The file path is forwarded so the created script is tied to that file.
        /// </summary>
        protected override ProjectItem CreateItem(string path)
        {
            return new MySQLScript(this.sqlCodeSettings, this.module, this.dataContextService, this.credentialsResolutionStrategy, this.licenseManager, path);
        }

        /// <summary>
        /// Reports which engine builder this loader's scripts use.
        /// </summary>
        protected override Type EngineBuilderType => typeof(MySqlEngineBuilder);
    }





}
