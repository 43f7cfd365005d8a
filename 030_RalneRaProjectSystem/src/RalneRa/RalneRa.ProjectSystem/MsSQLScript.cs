/*
 * Provides the SQL Server (T-SQL) flavour of a script document on top of SQLScriptBase, supplying
 * its file naming, dialect hints, engine construction, analyzer and error mapping. To load the
 * catalog, it runs one query against the sys catalog views through the current Engine and folds
 * the flat result into table, view, function and procedure items, then adds a fixed list of
 * built-in functions. SQL errors raised while executing a script are turned into per-line document
 * errors. The injected services are kept in fields so CreateNewInstance can build an identically
 * wired sibling script.
 */
#nullable disable
using Torbenex.Client;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.Lang.MsSql;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.ProjectSystem.ProjectServices;

namespace RalneRa.ProjectSystem
{
  public class MsSQLScript : SQLScriptBase
  {
    public const string FileExtension = "mss";

    /// <summary>
    /// The four services are kept, even though the base receives most of them, because
    /// CreateNewInstance must pass the same set to a new instance and the engine builder needs the
    /// credentials strategy.
    /// </summary>
    private readonly ISQLCodeSettings settings;
    private readonly IDataContextService dataContextService;
    private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
    private readonly ILicenseManager licenseManager;

    /// <summary>
    /// Sent as extra system instructions with GPT prompts through GptAdditionalSystemMessages,
    /// alongside the "TSQL" dialect name.
    /// </summary>
    private string[] additionalSystemMessages = { "Allow window functions" };
    protected override string SqlDialect => "TSQL";
    protected override IEnumerable<string> GptAdditionalSystemMessages => additionalSystemMessages;

    public override string ConnectionStringCategory => "SQLServer";
    public override IdentifierService IdentifierService => SqlServerIdentifierService.Instance;

    public MsSQLScript(ISQLCodeSettings settings, IProject project, IDataContextService dataContextService,
      ICredentialsResolutionStrategy credentialsResolutionStrategy, ILicenseManager licenseManager, string path = null)
      : base(settings, project, dataContextService, licenseManager, path)
    {
      this.settings = settings;
      this.dataContextService = dataContextService;
      this.credentialsResolutionStrategy = credentialsResolutionStrategy;
      this.licenseManager = licenseManager;
    }

    /// <summary>
    /// The {0} slot takes a format argument, so 3 gives "MsSQL query 3.mss"; the suffix matches
    /// FileExtension.
    /// </summary>
    public static string NameTemplate => "MsSQL query {0}.mss";

    public override string GetFileExtension() => FileExtension;
    public override string GetFileNameTemplate() => NameTemplate;

    /// <summary>
    /// Falls back to the fixed label when no engine is built yet or the engine has no display name.
    /// </summary>
    public override string ConnectionName => Engine?.DisplayName ?? "SQL Server connection";

    protected override string TempTablePrefix => "#";

    /// <summary>
    /// Builds the engine from the connection strings in the project's configuration, selecting the
    /// one named by ConnectionStringName and passing the hidden-columns flag through.
    /// </summary>
    protected override async Task<IEngine> CreateSQLEngineAsync(CancellationToken cancellationToken)
    {
      return await new SqlServerEngineBuilder(Project.ConfigFile.GetConfiguration(false).ConnectionStrings, credentialsResolutionStrategy)
        .WithConnectionStringName(ConnectionStringName)
        .WithIncludeHiddenColumns(IncludeHiddenColumns)
        .BuildAsync(cancellationToken);
    }

    /// <summary>
    /// No path is passed, so the new script starts with the constructor's null path.
    /// </summary>
    protected override SQLScriptBase CreateNewInstance() =>
      new MsSQLScript(settings, Project, dataContextService, credentialsResolutionStrategy, licenseManager);

    /// <summary>
    /// The table name is inserted as given, so any bracket quoting must already be applied;
    /// ("dbo.Orders", 10) yields "select top 10 * from dbo.Orders".
    /// </summary>
    public override string TopNRowsCommand(string tableName, int rowsToTake) =>
      $"select top {rowsToTake} * from {tableName}";

    /// <summary>
    /// Passes "dbo", SQL Server's usual default schema, along with the settings.
    /// </summary>
    protected override IAnalyzer GetAnalyzer(ISQLCodeSettings settings) => new MsSqlAnalyzer(settings, "dbo");

    /// <summary>
    /// Because columns and parameters are joined independently to each object, the result has one
    /// row per column-parameter pair. A table-valued function with 2 parameters and 3 columns
    /// yields 6 rows, and an object with neither still yields one row of nulls. The type filter
    /// keeps user tables, procedures, views, scalar, table-valued, inline and aggregate functions.
    /// </summary>
    private string catalogQuery =
      @"SELECT 
    o.object_id, 
    schema_name(o.schema_id) as [schema], 
    o.name as name, 
    c.name as col, 
    t1.name as coltype, 
    p.name as par, 
    t2.name as partype, 
    type objtype,
    (select top 1 rows from sys.partitions where object_id = o.object_id) as [rowcount]
FROM sys.objects o 
left outer join sys.columns c on c.object_id = o.object_id
left outer join sys.types t1 ON c.user_type_id=t1.user_type_id
left outer join sys.parameters p on p.object_id = o.object_id
left outer join sys.types t2 ON p.user_type_id=t2.user_type_id
where type in ('U', 'P', 'V', 'FN', 'TF', 'IF', 'AF')
order by type, o.name";

    private IEnumerable<CatalogItemBase> ProcessCatalogTabular(ITabular tabular)
    {
      // The type code is trimmed because sys.objects.type is a fixed two-character column, so 'U'
      // arrives padded. A null row count becomes 0; otherwise the value is read as a double and
      // truncated to long.
      var rows = tabular.Select(dr => new
      {
        schema = (string)dr.Get("schema"),
        name = (string)dr.Get("name"),
        column = (string)dr.Get("col"),
        columnType = (string)dr.Get("coltype"),
        parameter = (string)dr.Get("par"),
        parameterType = (string)dr.Get("partype"),
        objType = dr.Get("objtype")?.ToString()?.Trim(),
        rowcount = dr.Get("rowcount") == null ? 0 : (long)((double)dr.Get("rowcount"))
      }).ToArray();

      // Each object's row count comes from its own subquery, so it is the same on all of that
      // table's rows and grouping on it does not split a table. Tables have no parameters, so each
      // row is one column.
      var tables = rows.Where(i => i.objType == "U")
        .GroupBy(i => new { i.schema, i.name, i.rowcount })
        .Select(ig =>
            new TableInfo(ig.Key.schema, ig.Key.name, ig.Key.rowcount,
                ig.Select(i => new ColumnInfo(i.column, i.columnType)).ToArray()
            )
        ).ToArray();

      // Views are grouped like tables but carry no row count.
      var views = rows.Where(i => i.objType == "V")
        .GroupBy(i => new { i.schema, i.name })
        .Select(ig =>
            new ViewInfo(ig.Key.schema, ig.Key.name,
                ig.Select(i => new ColumnInfo(i.column, i.columnType)).ToArray()
            )
        );

      // Scalar and aggregate functions have no sys.columns rows, so each row here stands for one
      // parameter entry.
      var scalarFunctions = rows.Where(i => i.objType == "FN" || i.objType == "AF")
        .GroupBy(i => new { i.schema, i.name })
        .Select(ig => {
              var schema = ig.Key.schema;
              var name = ig.Key.name;
              // Only entries with a parameter name become real parameters.
              var parameters = ig.Where(i => !string.IsNullOrEmpty(i.parameter))
                  .Select(i => new ParameterInfo(i.parameter, i.parameterType))
                  .ToArray();
              // The single entry with an empty or null name supplies the return type.
              // SingleOrDefault gives null when there is no such entry and throws if there are
              // several.
              return new FunctionScalar(schema, name,
                  parameters,
                  ig.Where(i => string.IsNullOrEmpty(i.parameter))
                      .Select(i => new ColumnInfo(i.parameter, i.parameterType))
                      .SingleOrDefault()
              ); // Return type
          }
        );

      // Grouping on the parameter pair and on the column pair removes the repeats made by the
      // join. In the 6-row example, this gives 2 distinct parameters and 3 distinct columns.
      var tabularFunctions = rows.Where(i => i.objType == "TF" || i.objType == "IF")
        .GroupBy(i => new { i.schema, i.name })
        .Select(ig => new FunctionTabular(ig.Key.schema, ig.Key.name,
          ig.GroupBy(pg => new { parameter = pg.parameter, pg.parameterType })
                .Select(pg => new ParameterInfo(pg.Key.parameter, pg.Key.parameterType))
                .ToArray(), // Params
            ig.GroupBy(cg => new { column = cg.column, cg.columnType })
                .Select(cg => new ColumnInfo(cg.Key.column, cg.Key.columnType))
                .ToArray() // Columns
          )
        );

      // A procedure whose rows all lack a parameter name still appears, with an empty parameter
      // array, because its group exists.
      var storedProcedures = rows.Where(i => i.objType == "P")
        .GroupBy(i => new { i.schema, i.name })
        .Select(ig => new StoredProcedureInfo(ig.Key.schema, ig.Key.name,
          ig.Where(i => !string.IsNullOrEmpty(i.parameter))
            .Select(i => new ParameterInfo(i.parameter, i.parameterType))
            .ToArray()));

      // The call passes the same "#" marker as TempTablePrefix. Union then drops items that
      // compare equal under the items' own equality, so the order here decides which duplicate is
      // kept.
      return GetContextItems("#", null).Union(tables)
        .Union(views)
        .Union(scalarFunctions)
        .Union(GetSystemFunctions())
        .Union(tabularFunctions)
        .Union(storedProcedures)
        .ToArray();
    }

    /// <summary>
    /// Requires Engine to be built already, since the query runs through it directly.
    /// </summary>
    protected override async Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
    {
      var catalog = await Engine.ExecuteAsync(catalogQuery, cancellationToken);
      return ProcessCatalogTabular(catalog);
    }

    /// <summary>
    /// Only SqlException is translated; any other exception reaches the caller unchanged.
    /// </summary>
    protected override async Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
    {
      try
      {
        return await base.ExecuteAsync(query, cancellationToken);
      }
      catch (SqlException e)
      {
        throw new DocumentProcessingException(
          e.Errors.OfType<SqlError>().Select(err => new CodeFileErrorInfo(err.LineNumber - 1, 0, false, err.Message, this)), e);
      }
    }

    /// <summary>
    /// Builds a fresh list of built-in functions on every call. Each has an empty schema and is
    /// declared with its parameter and result type names, some marked optional through Description,
    /// so they can be offered next to the database's own functions.
    /// </summary>
    private IEnumerable<FunctionScalar> GetSystemFunctions()
    {
      // https://learn.microsoft.com/en-us/sql/t-sql/functions/getdate-transact-sql

      var funcs = new List<FunctionScalar>()
      {
        new FunctionScalar("", "sysdatetime", Array.Empty<ParameterInfo>(), new ColumnInfo("result", "datetime2")),
        new FunctionScalar("", "sysdatetimeoffset", Array.Empty<ParameterInfo>(), new ColumnInfo("result", "datetime2")),
        new FunctionScalar("", "sysutcdatetime", Array.Empty<ParameterInfo>(), new ColumnInfo("result", "datetime2")),
        new FunctionScalar("", "getdate", Array.Empty<ParameterInfo>(), new ColumnInfo("result", "datetime")),
        new FunctionScalar("", "getutcdate", Array.Empty<ParameterInfo>(), new ColumnInfo("result", "datetime")),

        new FunctionScalar("", "Day", new[] { new ParameterInfo("expression", "datetime") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "Month", new[] { new ParameterInfo("expression", "datetime") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "Year", new[] { new ParameterInfo("expression", "datetime") }, new ColumnInfo("result", "int")),

        new FunctionScalar("", "choose", new[] { new ParameterInfo("index", "int"), new ParameterInfo("expression1..N", "any") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "iif", new[] { new ParameterInfo("index", "bool"), new ParameterInfo("expression1", "any"), new ParameterInfo("expression2", "any") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "isnull", new[] { new ParameterInfo("expression", "any"), new ParameterInfo("alternative_value", "any") }, new ColumnInfo("result", "any")),
        new FunctionScalar("", "nullif", new[] { new ParameterInfo("expression1", "any"), new ParameterInfo("expression2", "any") }, new ColumnInfo("result", "any")),

        new FunctionScalar("", "isnumeric", new[] { new ParameterInfo("expression", "any") }, new ColumnInfo("result", "bool")),
        new FunctionScalar("", "isdate", new[] { new ParameterInfo("expression", "any") }, new ColumnInfo("result", "bool")),
        new FunctionScalar("", "coalesce", new[] { new ParameterInfo("expression1", "any"), new ParameterInfo("expression2", "any"), new ParameterInfo("expression3..N", "any") }, new ColumnInfo("result", "any")),

        new FunctionScalar("", "ascii", new[] { new ParameterInfo("expression", "char/string") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "char", new[] { new ParameterInfo("expression", "int") }, new ColumnInfo("result", "char")),
        new FunctionScalar("", "nchar", new[] { new ParameterInfo("expression", "int") }, new ColumnInfo("result", "char")),

        new FunctionScalar("", "abs", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "avg", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "double")),
        new FunctionScalar("", "count", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "ceiling", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "floor", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "max", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "double")),
        new FunctionScalar("", "min", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "double")),
        new FunctionScalar("", "rand", new ParameterInfo[0], new ColumnInfo("result", "double")),
        new FunctionScalar("", "round", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "double")),
        new FunctionScalar("", "sign", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "sum", new[] { new ParameterInfo("number", "double") }, new ColumnInfo("result", "double")),

        new FunctionScalar("", "space", new[] { new ParameterInfo("numberOfSpaces", "int") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "soundex", new[] { new ParameterInfo("expression", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "difference", new[] { new ParameterInfo("expression1", "string"), new ParameterInfo("expression2", "string") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "format", new[] { new ParameterInfo("value", "any"), new ParameterInfo("format", "string"), new ParameterInfo("culture", "string") { Description = "(optional)"} }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "concat", new[] { new ParameterInfo("expression1", "string"), new ParameterInfo("expression2..N", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "ltrim", new[] { new ParameterInfo("expression", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "rtrim", new[] { new ParameterInfo("expression", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "left", new[] { new ParameterInfo("text", "string"), new ParameterInfo("nrOfChars", "int") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "right", new[] { new ParameterInfo("text", "string"), new ParameterInfo("nrOfChars", "int") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "replace", new[] { new ParameterInfo("input", "string"), new ParameterInfo("search", "string"), new ParameterInfo("replacement", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "quotename", new[] { new ParameterInfo("input", "string"), new ParameterInfo("quotechar", "char") { Description = "(optional)"} }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "reverse", new[] { new ParameterInfo("expression", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "charindex", new[] { new ParameterInfo("stringToFind", "string"), new ParameterInfo("text", "string"), new ParameterInfo("startLocation", "int"){ Description = "(optional)" } }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "patindex", new[] { new ParameterInfo("patternToFind", "string"), new ParameterInfo("text", "string") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "len", new[] { new ParameterInfo("text", "string") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "datalength", new[] { new ParameterInfo("expression", "any") }, new ColumnInfo("result", "int")),
        new FunctionScalar("", "stuff", new[] { new ParameterInfo("text", "string"), new ParameterInfo("start", "int"), new ParameterInfo("len", "int"), new ParameterInfo("textToStuff", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "substring", new[] { new ParameterInfo("text", "string"), new ParameterInfo("start", "int"), new ParameterInfo("len", "int") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "str", new[] { new ParameterInfo("number", "double"), new ParameterInfo("length", "int"), new ParameterInfo("decimaPlaces", "int") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "lower", new[] { new ParameterInfo("expression", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "upper", new[] { new ParameterInfo("expression", "string") }, new ColumnInfo("result", "string")),
        new FunctionScalar("", "newid", Array.Empty<ParameterInfo>(), new ColumnInfo("result", "guid")),
        new FunctionScalar("", "rand", new[] { new ParameterInfo("seed", "int") { Description = "(optional)" } }, new ColumnInfo("result", "int")),
      };

      // The category is assigned after construction so every entry in the list gets the same label
      // without repeating it in each initializer.
      funcs.ForEach(f => f.Category = "Built in functions");

      return funcs;
    }
  }
}
