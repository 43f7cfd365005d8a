/*
 * Provides the Snowflake flavour of a SQL script document on top of SQLScriptBase. It builds its
 * engine from the project's configured connection strings and a credentials strategy, and it fills
 * the autocomplete catalog by running four SHOW commands. Columns are grouped by schema and table
 * first, so that the tables and views can take their column lists from that lookup, while
 * functions are parsed from their argument signature text. It also supplies the dialect name, file
 * naming, a LIMIT-based preview query and the extra assemblies that scripts need; Format is left
 * as a no-op.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.ProjectServices;
using static RalneRa.ProjectSystem.ProjectServices.ColumnUtils;
using RalneRa.UI;
using Torbenex.Client;
using RalneRa.Data.Workbook;
using RalneRa.Engines.Snowflake;
using RalneRa.ProjectSystem.ProjectServices.Notifications;
using RalneRa.Lang.SQLite;

namespace RalneRa.ProjectSystem
{
    public class SnowflakeSQLScript : SQLScriptBase
    {
        public const string FileExtension = "snfl";
        /// <summary>
        /// These are kept so that CreateNewInstance can pass the same services to a fresh copy.
        /// </summary>
        private readonly ISQLCodeSettings settings;
        private readonly IDataContextService dataContextService;
        /// <summary>
        /// The base constructor does not receive this; it is used only when the Snowflake engine is
        /// built.
        /// </summary>
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;

        protected override string SqlDialect => "Snowflake";

        public static string NameTemplate => "Snowflake query {0}.snfl";

        public override string ConnectionStringCategory => "Snowflake";

        public override IdentifierService IdentifierService
            => SnowflakeEngine.IdentifierService;

        public SnowflakeSQLScript(ISQLCodeSettings settings, IProject project,
            IDataContextService dataContextService,
            ICredentialsResolutionStrategy credentialsResolutionStrategy,
            ILicenseManager licenseManager,
            string path = null)
            : base(settings,project, dataContextService, licenseManager, path)
        {
            this.settings = settings;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
        }

        /// <summary>
        /// The path is not passed on, so the new instance starts with the default null path.
        /// </summary>
        protected override SQLScriptBase CreateNewInstance()
        {
            var instance = new SnowflakeSQLScript(settings, Project, dataContextService, credentialsResolutionStrategy,licenseManager);
            return instance;
        }

        /// <summary>
        /// The table name is inserted exactly as given, so callers must pass an already quoted or
        /// qualified name; for example ("T", 10) gives "select * from T limit 10".
        /// </summary>
        public override string TopNRowsCommand(string tableName, int rowsToTake)
        {
            return $"select * from {tableName} limit {rowsToTake}";
        }
        /// <summary>
        /// Adds the Snowflake driver and its dependencies to the base set; the final ToHashSet
        /// drops any names that already appear in the base references.
        /// </summary>
        public override HashSet<string> RequiredReferences => base.RequiredReferences.Union(new[]
        {
            "Apache.Arrow.dll",
            "AWSSDK.Core.dll",
            "AWSSDK.S3.dll",
            "Azure.Core.dll",
            "Azure.Storage.Blobs.dll",
            "Azure.Storage.Common.dll",
            "BouncyCastle.Crypto.dll",
            "Google.Api.Gax.dll",
            "Google.Api.Gax.Rest.dll",
            "Google.Apis.Auth.dll",
            "Google.Apis.Auth.PlatformServices.dll",
            "Google.Apis.Core.dll",
            "Google.Apis.dll",
            "Google.Apis.PlatformServices.dll",
            "Google.Apis.Storage.v1.dll",
            "Google.Cloud.Storage.V1.dll",
            "log4net.dll",
            "Microsoft.Bcl.AsyncInterfaces.dll",
            "Microsoft.Extensions.DependencyInjection.Abstractions.dll",
            "Microsoft.IdentityModel.JsonWebTokens.dll",
            "Microsoft.IdentityModel.Logging.dll",
            "Microsoft.IdentityModel.Tokens.dll",
            "Newtonsoft.Json.dll",
            "Snowflake.Data.dll",
            "System.Buffers.dll",
            "System.Diagnostics.DiagnosticSource.dll",
            "System.IdentityModel.Tokens.Jwt.dll",
            "System.IO.Hashing.dll",
            "System.Memory.Data.dll",
            "System.Memory.dll",
            "System.Numerics.Vectors.dll",
            "System.Runtime.CompilerServices.Unsafe.dll",
            "System.Text.Encodings.Web.dll",
            "System.Text.Json.dll",
            "System.Threading.Tasks.Extensions.dll",
            "System.ValueTuple.dll",
            "RalneRa.Engines.Snowflake.dll",
        }).ToHashSet();
        /// <summary>
        /// Uses the SQLite analyzer with error recording turned off.
        /// </summary>
        protected override IAnalyzer GetAnalyzer(ISQLCodeSettings settings) =>
            new SQLiteAnalyzer(settings, "public") { RecordErrors = false };

        public override void Format()
        {
        }

        /// <summary>
        /// Falls back to a fixed label while no engine exists yet.
        /// </summary>
        public override string ConnectionName => Engine?.DisplayName ?? "Snowflake connection";

        /// <summary>
        /// The four queries run one after another on the same engine, each awaited before the next
        /// starts. Columns are processed before tables and views because both of those look up
        /// their column lists in the resulting dictionary.
        /// </summary>
        protected override async Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
        {
            var columnsData = await Engine.ExecuteAsync("show columns", cancellationToken);
            var tablesData = await Engine.ExecuteAsync("show tables", cancellationToken);
            var viewsData = await Engine.ExecuteAsync("show views", cancellationToken);
            var functionsData = await Engine.ExecuteAsync("show functions", cancellationToken);
            var columnsDict = ProcessColumns(columnsData);
            var tables = GetTablesCatalog(tablesData, columnsDict);
            var views = GetViewsCatalog(viewsData, columnsDict);
            var functions = GetFunctionsCatalog(functionsData);
            return ProcessCatalogData(tables, views, functions);
        }

        /// <summary>
        /// Each row's data_type is JSON and is reduced to its type name. The dictionary values are
        /// lazy Selects over each group, and the catalog builders turn them into arrays.
        /// </summary>
        private Dictionary<QualifiedTableName, IEnumerable<ColumnInfo>> ProcessColumns(ITabular columnsData)
        {
            return columnsData.Select(c => (schema: c.Get<string>("schema_name"),
                    tableName: c.Get<string>("table_name"),
                    name: c.Get<string>("column_name"),
                    dataType: ParseColumnDataType(c.Get<string>("data_type")),
                    comment: c.Get<string>("comment")
                ))
                .GroupBy(c => new QualifiedTableName(c.schema, c.tableName))
                .ToDictionary(g => g.Key, g => g.Select(c => new ColumnInfo(c.name, c.dataType)
                {
                    Description = c.comment
                }));
        }

        /// <summary>
        /// Takes only name and schema_name from each row; a view with no matching column group gets
        /// an empty column array instead of failing.
        /// </summary>
        private IEnumerable<ViewInfo> GetViewsCatalog(ITabular tablesData,
            Dictionary<QualifiedTableName, IEnumerable<ColumnInfo>> columnsDict)
        {
            return tablesData.Select(r => (name:r.Get<string>("name"), 
                    schema:r.Get<string>("schema_name")))
                .Select(ig => new ViewInfo(ig.schema, ig.name, columnsDict.TryGetValue(new QualifiedTableName(ig.schema, ig.name), out var cols) ? cols.ToArray() : Array.Empty<ColumnInfo>()))
                .ToArray();
        }

        /// <summary>
        /// Only rows whose kind equals TABLE, ignoring case, are kept, and the row count comes from
        /// the rows column. The key is built from the same schema and name, so it matches the
        /// grouping in ProcessColumns.
        /// </summary>
        private IEnumerable<TableInfo> GetTablesCatalog(ITabular tablesData,
            Dictionary<QualifiedTableName, IEnumerable<ColumnInfo>> columnsDict)
        {
            return tablesData.Select(r => (name: r.Get<string>("name"), 
                    schema: r.Get<string>("schema_name"),
                    rows: r.Get<long>("rows"),
                    kind: r.Get<string>("kind")))
                .Where(x => string.Equals(x.kind,"TABLE",StringComparison.OrdinalIgnoreCase))
                .Select(ig => new TableInfo(ig.schema, ig.name, ig.rows, columnsDict.TryGetValue(new QualifiedTableName(ig.schema, ig.name), out var cols) ? cols.ToArray() : Array.Empty<ColumnInfo>()))
                .ToArray();
        }

        /// <summary>
        /// The flags match only the exact string "Y". Table functions become FunctionTabular and
        /// all others become FunctionScalar, and both take their parameters from the same arguments
        /// text.
        /// </summary>
        private IEnumerable<FunctionBase> GetFunctionsCatalog(ITabular functionsData)
        {
            return functionsData.Select(r => (name: r.Get<string>("name"),
                    schema: r.Get<string>("schema_name"),
                    isAggregate: r.Get<string>("is_aggregate") == "Y",
                    isTableFunction: r.Get<string>("is_table_function") == "Y",
                    arguments: r.Get<string>("arguments")
                    ))
                .Select(ig => ig.isTableFunction 
                    ? (FunctionBase)new FunctionTabular(ig.schema, ig.name, 
                        ParseParameters(ig.arguments),
                        ParseOutputColumns(ig.arguments)) 
                    : new FunctionScalar(ig.schema, ig.name,
                        ParseParameters(ig.arguments),
                        ParseOutputColumn(ig.arguments)))
                .ToArray();
        }

        private IReadOnlyCollection<ColumnInfo> ParseOutputColumns(string arguments)
        {
            //example arguments: "() RETURN TABLE (\"column1\" FLOAT, \"column2\" VARCHAR)"
            return Array.Empty<ColumnInfo>();
        }
        /// <summary>
        /// The text after the last "RETURN " becomes the type of a single column named returnValue;
        /// for example "(x FLOAT) RETURN NUMBER(38,0)" gives "NUMBER(38,0)".
        /// </summary>
        private ColumnInfo ParseOutputColumn(string arguments)
        {
            if (String.IsNullOrEmpty(arguments))
            {
                // Null or empty signatures get a placeholder column so that scalar functions still
                // have a return value.
                return new ColumnInfo("unknown","unknown");
            }
            //example arguments: "() RETURN TEXT"
            var output = arguments.Substring(arguments.LastIndexOf("RETURN ") + "RETURN ".Length);
            return new ColumnInfo("returnValue", output);
        }
        /// <summary>
        /// Takes the text between the first "(" and the first ")" and splits it on commas. For "(x
        /// FLOAT, y VARCHAR) RETURN NUMBER(38,0)" the start is 1 and the end is 19, which gives "x
        /// FLOAT" and "y VARCHAR" named arg_0 and arg_1. "()" leaves an empty string, which
        /// RemoveEmptyEntries turns into zero parameters.
        /// </summary>
        private ParameterInfo[] ParseParameters(string arguments)
        {
            if(String.IsNullOrEmpty(arguments))
            {
                return Array.Empty<ParameterInfo>();
            }
            //example arguments: "(x FLOAT, y VARCHAR) RETURN NUMBER(38,0)"
            var parametersStart = arguments.IndexOf("(")+1;
            var parametersEnd = arguments.IndexOf(")");
            return arguments.Substring(parametersStart, parametersEnd - parametersStart)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select((a,i) =>
                    new ParameterInfo($"arg_{i}",a.Trim(new []{' ', ']', '[' })))
                .ToArray();
        }
 
        private string ParseColumnDataType(string v)
        {
            // Reads the "type" property from the JSON object in the data_type column.
            var j = JObject.Parse(v);
            return (string)j["type"];
        }
        /// <summary>
        /// The base context items come first. Union removes items that compare equal, so duplicates
        /// across the lists appear once.
        /// </summary>
        private IEnumerable<CatalogItemBase> ProcessCatalogData(IEnumerable<TableInfo> tables, IEnumerable<ViewInfo> views, IEnumerable<FunctionBase> functions)
        {
            return GetContextItems("", null)
                .Union(tables)
                .Union(views)
                .Union(functions)
                .ToArray();
        }

        protected override async Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken)
        {
            // The builder reads the connection strings from the project's config file and uses the
            // connection string name and the hidden-columns flag that this script currently holds.
            var engine = await (new SnowflakeSqlEngineBuilder(Project.ConfigFile.GetConfiguration().ConnectionStrings, credentialsResolutionStrategy))
                .WithConnectionStringName(ConnectionStringName)
                .WithIncludeHiddenColumns(IncludeHiddenColumns)
                .BuildAsync(cancellationToken);
            return engine;
        }

        public override string GetFileExtension() => FileExtension;
        public override string GetFileNameTemplate() => NameTemplate;
        /// <summary>
        /// Serves as the dictionary key for column lookup. Default struct equality compares Schema
        /// and Table by value, so keys built separately for the same schema and table match.
        /// </summary>
        struct QualifiedTableName
        {
            public QualifiedTableName(string schema, string table)
            {
                Schema = schema;
                Table = table;
            }

            public string Schema { get; }
            public string Table { get; }
        }
    }
}
