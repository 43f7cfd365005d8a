/*
 * Defines a Postgres-specific script item that supplies dialect names, the "pgs" extension, extra
 * assemblies and an engine built from the project's configured connection strings.
 * LoadCatalogAsync runs several catalog queries through ExecuteAsync and merges tables, views,
 * scalar and tabular functions and procedures with the base context items. If the richer pg_proc
 * query fails, it retries a reduced query and then lists every routine as a scalar function whose
 * parameters have type "unknown". GetParameters pairs argument type oids with names through an
 * oid-to-type-name map read from pg_type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Antlr4.Runtime;
using Torbenex.Client;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Diagnostics;
using Newtonsoft.Json.Linq;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.Lang;
using RalneRa.Lang.Parsing.Common;
using RalneRa.Lang.Transpiler;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.Runtime;
using RalneRa.Lang.SQLite;
using Antlr4.Runtime.Misc;
using RalneRa.Lang.Metadata;
using RalneRa.Lang.Parsing.TreeNodes;
using RalneRa.Lang.Parsing.TreeNodes.Terminals;
using RalneRa.Lang.Mergeability;
using RalneRa.Tools.SlaveRunner;
using Jot;
using RalneRa.Lang.CodeGeneration;
using Microsoft.CodeAnalysis.Simplification;

namespace RalneRa.ProjectSystem
{
    public class PostgreSQLScript : SQLScriptBase
    {        
        public const string FileExtension = "pgs";
        private readonly ISQLCodeSettings settings;
        private readonly IDataContextService dataContextService;

        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;

        protected override string SqlDialect => "Postgres";

        /// <summary>
        /// The doubled braces produce a literal "{0}", so the template is "Postgres query {0}.pgs",
        /// ready for a later string.Format.
        /// </summary>
        public static string NameTemplate { get { return $"Postgres query {{0}}.{FileExtension}"; } }

        public override string ConnectionStringCategory => "Postgres";

        public override IdentifierService IdentifierService => PostgresEngine.IdentifierService;

        public PostgreSQLScript(ISQLCodeSettings settings, IProject project, IDataContextService dataContextService, ICredentialsResolutionStrategy credentialsResolutionStrategy, ILicenseManager licenseManager, string path = null)
            : base(settings, project, dataContextService, licenseManager, path)
        {
            this.settings = settings;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            LicenseManager = licenseManager;
        }

        /// <summary>
        /// Union removes duplicates, so an assembly the base already requires appears only once in
        /// the result.
        /// </summary>
        public override HashSet<string> RequiredReferences =>
            base.RequiredReferences.Union(new[] { @"Npgsql.dll", @"System.Buffers.dll", @"System.Memory.dll", @"System.Runtime.CompilerServices.Unsafe.dll", @"System.Threading.Tasks.Extensions.dll", @"System.ValueTuple.dll" }).ToHashSet();

        /// <summary>
        /// Uses a generic label until an engine exists.
        /// </summary>
        public override string ConnectionName => Engine?.DisplayName ?? $"Postgres connection";

        public ILicenseManager LicenseManager { get; }

        /// <summary>
        /// The copy passes no path, so it takes the constructor's default of null.
        /// </summary>
        protected override SQLScriptBase CreateNewInstance()
        {
            return new PostgreSQLScript(settings, Project, dataContextService, credentialsResolutionStrategy, LicenseManager);
        }

        public override string TopNRowsCommand(string tableName, int rowsToTake)
        {
            // tableName is inserted verbatim, so callers pass an already qualified name;
            // ("public.users", 10) gives "select * from public.users limit 10".
            return $"select * from {tableName} limit {rowsToTake}";
        }

        public override string GetFileExtension()
        {
            return FileExtension;
        }

        public override string GetFileNameTemplate()
        {
            return NameTemplate;
        }

        /// <summary>
        /// Connection strings are read from the project's config file on every call, and the
        /// inherited IncludeHiddenColumns and ConnectionStringName settings are applied before
        /// BuildAsync.
        /// </summary>
        protected override async Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken)
        {
            var engine = await new PostgresEngineBuilder(Project.ConfigFile.GetConfiguration().ConnectionStrings, credentialsResolutionStrategy)
                .WithIncludeHiddenColumns(IncludeHiddenColumns)
                .WithConnectionStringName(ConnectionStringName)
                .BuildAsync(cancellationToken);

            return engine;
        }

        /// <summary>
        /// Analysis reuses the SQLite analyzer with an empty connection string and error recording
        /// switched off.
        /// </summary>
        protected override IAnalyzer GetAnalyzer(ISQLCodeSettings settings) => new SQLiteAnalyzer(settings, connectionString: "")
        {
            RecordErrors = false
        };

        public override void Format()
        {
        }

        protected override async Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
        {
            // Fetches every column in every schema once; columns are matched to their tables in
            // memory below.
            var colList = await ExecuteAsync("SELECT table_schema, table_name, column_name, data_type FROM INFORMATION_SCHEMA.COLUMNS", cancellationToken);
            // relkind 'r' limits the query to ordinary tables, and rows come back largest first by
            // the reltuples estimate.
            var tableList = await ExecuteAsync(@"SELECT nspname AS schemaname,relname,reltuples FROM pg_class C LEFT JOIN pg_namespace N ON (N.oid = C.relnamespace) WHERE nspname NOT IN ('pg_catalog', 'information_schema') AND relkind='r' ORDER BY reltuples DESC;", cancellationToken);

            var tables = new List<TableInfo>();
            foreach (var tbl in tableList)
            {
                var schema = (string)tbl.Get("schemaname");
                var tblName = (string)tbl.Get("relname");
                var tblRowCount = Convert.ToInt64(tbl.Get("reltuples"));
                // Skips temporary schemas such as pg_temp_3, regardless of case.
                if (!schema.ToLower().StartsWith("pg_temp")) 
                {
                    var columns = new List<ColumnInfo>();
                    // Scans the whole column list once per table, so cost grows with tables times
                    // columns.
                    foreach (var col in colList.Where(c => (string)c.Get("table_schema") == schema && (string)c.Get("table_name") == tblName))
                    {
                        columns.Add(new ColumnInfo((string)col.Get("column_name"), (string)col.Get("data_type")));
                    }
                    tables.Add(new TableInfo(schema, tblName, tblRowCount, columns.ToArray()));
                }
            }

            var types = await ExecuteAsync("SELECT oid, typname FROM pg_catalog.pg_type", cancellationToken);
            // oid is unsigned, so keys are UInt32. This map supplies every return type and
            // parameter type name used below.
            var typesDict = types.ToDictionary(r => Convert.ToUInt32(r.Get("oid")), r => (string)r.Get("typname"));

            ITabular functionsData;
            // Any exception from the first query triggers the retry, not only missing columns; if
            // the retry also fails, the exception propagates.
            try
            {
                functionsData =
                    await ExecuteAsync(
                        "SELECT nspname, proname, proargtypes, proargnames, prorettype, p.prokind\r\n                        FROM pg_catalog.pg_proc p inner join pg_catalog.pg_namespace ns on p.pronamespace = ns.oid", cancellationToken);

            }
            catch
            {
                //in case of old postgres version, proargtypes, p.prokind params don't exists
                functionsData =
                    await ExecuteAsync(
                        "SELECT nspname, proname, proargnames, prorettype\r\n                        FROM pg_catalog.pg_proc p inner join pg_catalog.pg_namespace ns on p.pronamespace = ns.oid", cancellationToken);
            }

            // Maps pg_proc.prokind codes to display categories; any other code is shown as
            // "General".
            var categoryMap = new Dictionary<char, string>()
            {
                { 'a', "Aggregate" },
                { 'w', "Window" },
                { 'p', "Procedure" },
                { 'f', "Scalar" }
            };
            // Empty defaults keep the final Union valid when the old-server branch fills only
            // functions.
            IEnumerable<FunctionScalar> functions = new FunctionScalar[0];
            IEnumerable<FunctionTabular> tabularFunctions = new FunctionTabular[0];
            IEnumerable<StoredProcedureInfo> procedures = new StoredProcedureInfo[0];

            // The presence of the prokind column shows which of the two function queries
            // succeeded.
            if (functionsData.Columns.Any(col => col.Name == "prokind"))
            {
                // Every non-procedure whose return type is not "record" is listed here, including
                // aggregates and window functions with their categories. These LINQ queries are
                // deferred until the ToArray at the end.
                functions = functionsData.Where(dr => Convert.ToChar(dr.Get("prokind")) != 'p' && typesDict[Convert.ToUInt32(dr.Get("prorettype"))].ToLower() != "record").Select(dr =>
                    {
                        var schema = (string) dr.Get("nspname");
                        var name = (string) dr.Get("proname");
                        var pars = GetParameters(dr.Get("proargnames"), dr.Get("proargtypes") as uint[], typesDict);

                        return new FunctionScalar(schema, name, pars, new ColumnInfo("result", typesDict[Convert.ToUInt32(dr.Get("prorettype"))]))
                        {
                            Category = categoryMap.ContainsKey(Convert.ToChar(dr.Get("prokind"))) ? categoryMap[Convert.ToChar(dr.Get("prokind"))] : "General"
                        };
                    });
                // Only plain functions ('f') returning record are tabular. They get an empty
                // column list because their result columns are not queried; aggregates returning
                // record fall into neither list.
                tabularFunctions = functionsData.Where(dr => Convert.ToChar(dr.Get("prokind")) == 'f' && typesDict[Convert.ToUInt32(dr.Get("prorettype"))].ToLower() == "record")
                    .Select(dr => new FunctionTabular((string) dr.Get("nspname"), (string) dr.Get("proname"), GetParameters(dr.Get("proargnames"), dr.Get("proargtypes") as uint[], typesDict), new ColumnInfo[0])
                    {
                        Category = categoryMap.ContainsKey(Convert.ToChar(dr.Get("prokind"))) ? categoryMap[Convert.ToChar(dr.Get("prokind"))] : "General"
                    });

                procedures = functionsData.Where(dr => Convert.ToChar(dr.Get("prokind")) == 'p').Select(dr => new StoredProcedureInfo((string) dr.Get("nspname"), (string) dr.Get("proname"),
                    GetParameters(dr.Get("proargnames"), dr.Get("proargtypes") as uint[], typesDict))
                {
                    Category = categoryMap.ContainsKey(Convert.ToChar(dr.Get("prokind"))) ? categoryMap[Convert.ToChar(dr.Get("prokind"))] : "General"
                });
            }
            else
            {
                // Without prokind, every pg_proc row becomes a scalar function, including those
                // returning record. Parameter names come from proargnames, but their type is
                // "unknown" because proargtypes was not fetched.
                functions = functionsData.Select((dr) =>
                {
                    var schema = (string)dr.Get("nspname");
                    var name = (string)dr.Get("proname");
                    var pars = ((dr.Get("proargnames") as string[])?.Select(a => new ParameterInfo(a, "unknown"))?.ToArray()) ?? new ParameterInfo[0];

                    return new FunctionScalar(schema, name, pars, new ColumnInfo("result", typesDict[Convert.ToUInt32(dr.Get("prorettype"))]));
                });
            }

            // Returns one row per view column, ordered by ordinal_position. Grouping on schema and
            // name rebuilds each view while keeping its columns in that order.
            var views = (await ExecuteAsync("SELECT v.table_schema as schemaname, v.table_name as viewname, c.column_name as columnname, c.data_type as columntype FROM INFORMATION_SCHEMA.views v inner join INFORMATION_SCHEMA.COLUMNS c on v.table_schema = c.table_schema and v.table_name = c.table_name where v.table_schema not in ('pg_catalog', 'information_schema') order by v.table_schema, v.table_name, c.ordinal_position;", cancellationToken)).Select(row => new {
            Schema = row.Get("schemaname"), 
            Name = row.Get("viewname"),
            Column = row.Get("columnname"),
            ColumnType = row.Get("columntype") }).GroupBy(v => new {v.Schema, v.Name}).Select(g => new ViewInfo((string)g.Key.Schema, (string)g.Key.Name, 
                g.Select(c => new ColumnInfo((string)c.Column, (string)c.ColumnType)).ToArray()
                ));

            // Union drops items that are equal under their default equality. ToArray runs the
            // deferred function queries, so type-lookup errors inside their lambdas surface here.
            return GetContextItems().Union(tables).Union(views).Union(functions).Union(tabularFunctions).Union(procedures).ToArray();
        }

        /// <summary>
        /// Builds one parameter per type oid. Names are used only when argNames is a string[] of
        /// the same length; blank names become 1-based "arg_N". For types [a, b] with names ["id",
        /// ""], the result is "id" and "arg_2". Null argTypes yields an empty array. Any exception,
        /// such as an oid missing from the map, is swallowed, and the parameters collected so far
        /// are returned.
        /// </summary>
        private ParameterInfo[] GetParameters(object argNames, uint[] argTypes, Dictionary<uint, string> typeNamesDict)
        {
            var pars = new List<ParameterInfo>();
            try
            { 

                if (argTypes != null)
                {
                    var argNamesStr = argNames as string[];
                    if (argNamesStr == null || argTypes.Length != argNamesStr.Length)
                    {
                        // argNames is not set or does not match expected length
                        argNamesStr = new string[argTypes.Length];
                    }

                    for (int n = 0; n < argTypes.Length; n++)
                    {
                        pars.Add(new ParameterInfo(String.IsNullOrWhiteSpace(argNamesStr[n]) ? ("arg_" + (n+1).ToString()) : argNamesStr[n], typeNamesDict[argTypes[n]]));
                    }
                }
            }
            catch
            {
                
            }
            

            return pars.ToArray();
        }
    }
}
