/*
 * Oracle flavour of the SQL script document. It supplies Oracle-specific SQL snippets and builds
 * its engine from the project's connection strings and a credentials strategy. It also turns
 * Oracle driver errors into code errors that carry a position in the query. The completion catalog
 * comes from three dictionary queries whose flat rows are grouped into tables, views and
 * functions, then merged with temporary tables known to the script context. Constructor
 * dependencies are kept in fields so CreateNewInstance can build a sibling script with the same
 * services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torbenex.Client;
using Oracle.ManagedDataAccess.Client;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem
{
    public class OracleScript : SQLScriptBase
    {
        public const string FileExtension = "orc";
        private readonly ISQLCodeSettings settings;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;

        protected override string SqlDialect => "Oracle";

        public static string NameTemplate => $"Oracle query {{0}}.{FileExtension}";

        public override string ConnectionStringCategory => "Oracle";

        public override IdentifierService IdentifierService => OracleEngine.IdentifierService;

        public OracleScript(ISQLCodeSettings settings, IProject project, IDataContextService dataContextService, ICredentialsResolutionStrategy credentialsResolutionStrategy, ILicenseManager licenseManager, string path = null) 
            : base(settings, project,dataContextService, licenseManager, path)
        {
            this.settings = settings;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
        }

        /// <summary>
        /// Builds a fresh script with the same services but no path, so the copy is not bound to
        /// this file.
        /// </summary>
        protected override SQLScriptBase CreateNewInstance() => new OracleScript(settings, Project, dataContextService, credentialsResolutionStrategy, licenseManager);

        public override string TopNRowsCommand(string tableName, int rowsToTake)
        {
            // Uses Oracle's row-limiting clause; for example ("EMP", 10) gives "select * from EMP
            // fetch first 10 rows only". The table name is inserted as given, with no quoting.
            return $"select * from {tableName} fetch first {rowsToTake} rows only";
        }
        protected override async Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
        {
            try
            {
                return await base.ExecuteAsync(query, cancellationToken);
            }
            catch (OracleException ex)
            {
                // Each OracleError becomes one CodeFileErrorInfo. Its ParseErrorOffset is turned
                // into a location in the query text, and both coordinates are lowered by one
                // before being stored. The driver exception is kept as the inner exception.
                throw new DocumentProcessingException(ex.Errors.OfType<OracleError>().Select(err =>
                {
                    var location = query.GetLocation(err.ParseErrorOffset);
                    return new CodeFileErrorInfo(
                        location.Item1-1, location.Item2-1, false,
                        err.Message, this);
                }), ex);
            }
        }

        public override void Format()
        {
            // no-op
        }

        /// <summary>
        /// Adds the Oracle driver and System.Formats.Asn1 assemblies to the base set; Union drops
        /// any name the base already lists.
        /// </summary>
        public override HashSet<string> RequiredReferences => base.RequiredReferences
                .Union(new[] { "Oracle.ManagedDataAccess.dll", "System.Formats.Asn1.dll" })
                .ToHashSet();

        /// <summary>
        /// Oracle's default prefix for private temporary tables.
        /// </summary>
        protected override string TempTablePrefix => "ORA$PTT_";

        /// <summary>
        /// Falls back to a fixed label while no engine exists.
        /// </summary>
        public override string ConnectionName => Engine?.DisplayName ?? "Oracle connection";

        protected override async Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
        {
            string colsQuery = $@"select all_tables.owner, all_tables.table_name, tablespace_name, num_rows, column_name, data_type, data_length from all_tables inner join all_tab_columns on all_tables.table_name = all_tab_columns.table_name and all_tables.owner = all_tab_columns.owner";

            string viewColsQuery = $@"select all_views.owner, all_views.view_name, column_name, data_type, data_length from all_views inner join all_tab_columns on all_views.view_name = all_tab_columns.table_name and all_views.owner = all_tab_columns.owner";

            var funcQuery = $@"select
	package_name, subprogram_id, owner, object_name, argument_name, position, in_out, data_type
from
	(
		select
			package_name, subprogram_id, owner, object_name, argument_name, position, in_out, data_type
		from
			SYS.ALL_ARGUMENTS union
		select
			package_name, subprogram_id, null as owner, object_name, argument_name, position, in_out, data_type
		from
			SYS.USER_ARGUMENTS ua) aa
where
	PACKAGE_NAME in ('STANDARD', 'DBMS_CRYPTO', 'UTL_FILE', 'UTL_HTTP', 'DBMS_JSON')";

            // The table and view queries run on Engine directly. The function query goes through
            // this class's ExecuteAsync, so an Oracle failure there surfaces as a
            // DocumentProcessingException. The three queries run one after another.
            var columns = await Engine.ExecuteAsync(colsQuery, cancellationToken);
            var viewColumns = await Engine.ExecuteAsync(viewColsQuery, cancellationToken);
            var funcCols = await ExecuteAsync(funcQuery, cancellationToken);

            // A null num_rows falls back to 0. The row count is part of the grouping key below, so
            // one table yields one TableInfo holding all its columns.
            var table = columns.Select(dr => new { owner = dr.Get("owner").ToString(), name = dr.Get("table_name").ToString(), column = dr.Get("column_name").ToString(), columnType = dr.Get("data_type").ToString(), cnt = Convert.ToInt64(dr.Get("num_rows") ?? 0) }).ToArray();
            var views = viewColumns.Select(dr => new { owner = dr.Get("owner").ToString(), name = dr.Get("view_name").ToString(), column = dr.Get("column_name").ToString(), columnType = dr.Get("data_type").ToString() }).ToArray();

            // Owner and argument fields use ?. because the USER_ARGUMENTS branch selects a null
            // owner, and argument columns can be null.
            var funcs = funcCols.Select(dr => new { Id = dr.Get("subprogram_id").ToString(), owner = dr.Get("owner")?.ToString(), procName = dr.Get("object_name").ToString(), argName = dr.Get("argument_name")?.ToString(), argPos = dr.Get<int>("position"), argInOut = dr.Get("in_out")?.ToString(), argDataType = dr.Get("data_type")?.ToString() });
            // Materialised once so the grouping below does not re-enumerate the query result.
            var funcsArr = funcs.ToArray();

            return GetContextItems(TempTablePrefix, ProcessTempTableName)
                .Union(table.GroupBy(i => new { i.owner, i.name, i.cnt }).Select(ig => (CatalogItemBase)new TableInfo(ig.Key.owner, ig.Key.name, ig.Key.cnt,
                    ig.Select(i => new ColumnInfo(i.column, i.columnType)).ToArray())))
                .Union(views.GroupBy(i => new { i.owner, i.name }).Select(ig => (CatalogItemBase)new ViewInfo(ig.Key.owner, ig.Key.name,
                    ig.Select(i => new ColumnInfo(i.column, i.columnType)).ToArray())))
                .Union(funcsArr.GroupBy(i => new {i.Id, i.owner, i.procName}).Select(ig =>
                {
                    // A routine with more than one out argument becomes a FunctionTabular, with
                    // its out arguments as result columns. Otherwise it becomes a FunctionScalar
                    // whose "result" type is its single out argument's type, or "none" if it has
                    // none. Example: in A (position 1), in B (position 2) and out X give a scalar
                    // with parameters A, B and X's type as the result. Arguments whose in_out is
                    // neither "in" nor "out" appear in neither list.
                    var outP = ig.Where(x => x.argInOut.ToLower() == "out").ToList();
                    if (outP.Count > 1)
                    {
                        return (CatalogItemBase) new FunctionTabular(ig.Key.owner, ig.Key.procName, 
                            ig.OrderBy(x => x.argPos).Where(x => x.argInOut.ToLower() == "in").Select(i => new ParameterInfo(i.argName, i.argDataType)).ToArray(),
                            outP.Select(oa => new ColumnInfo(oa.argName, oa.argDataType)).ToArray());
                    }
                    return (CatalogItemBase) new FunctionScalar(ig.Key.owner, ig.Key.procName, 
                            ig.OrderBy(x => x.argPos).Where(x => x.argInOut.ToLower() == "in").Select(i => (IParameterInfo)new ParameterInfo(i.argName, i.argDataType)).ToArray(),
                            new ColumnInfo("result", ig.SingleOrDefault(x => x.argInOut.ToLower() == "out")?.argDataType ?? "none"));
                }))
                .ToArray();
        }
        /// <summary>
        /// Upper-cases temp table names, matching how Oracle stores unquoted identifiers.
        /// </summary>
        protected override string ProcessTempTableName(string tableName) => tableName.ToUpper();

        /// <summary>
        /// Reuses the SQLite analyzer with "SYSTEM" and Oracle's identifier rules, with
        /// RecordErrors turned off.
        /// </summary>
        protected override IAnalyzer GetAnalyzer(ISQLCodeSettings settings) => new RalneRa.Lang.SQLite.SQLiteAnalyzer(settings, "SYSTEM", OracleEngine.IdentifierService) { RecordErrors = false };

        protected override async Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken)
        {
            // The builder resolves the connection string named by ConnectionStringName from the
            // project configuration and applies IncludeHiddenColumns before connecting.
            var builder = new OracleEngineBuilder(Project.ConfigFile.GetConfiguration(false).ConnectionStrings, credentialsResolutionStrategy);
            return await builder.WithConnectionStringName(ConnectionStringName).WithIncludeHiddenColumns(IncludeHiddenColumns).BuildAsync(cancellationToken);
        }

        public override string GetFileExtension() => FileExtension;

        public override string GetFileNameTemplate() => NameTemplate;
    }
}
