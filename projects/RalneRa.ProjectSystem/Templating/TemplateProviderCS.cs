using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.Tools;

namespace RalneRa.ProjectSystem.Items.Templating
{
    public class TemplateProviderCS : ITemplateProvider
    {
        public string ClassFileExtension => "cs";

        private static string InNamespace(string classNamespace, string usings, string body) => $@"{usings}
namespace {classNamespace}
{{
{body}
}}
";

        public string TemplateNewClass(string classNamespace, string className) => InNamespace(classNamespace, "using System;", $@"    public class {className}
    {{
    }}");

        public string TemplateApplicationClass(string classNamespace, string className) => InNamespace(classNamespace, "using RalneRa.Apps;\r\nusing RalneRa.Apps.Contract;", $@"    public class {className} : AppBase
    {{
        public {className}(IAppHost host) : base(host)
        {{
        }}
    }}");

        public string TemplateComponentClass(string classNamespace, string className) => InNamespace(classNamespace, "using RalneRa.Apps;", $@"    public class {className} : ComponentBase
    {{
    }}");

        public string TemplateSettingsClass(string classNamespace, string className) => InNamespace(classNamespace, "using RalneRa.Apps;", $@"    public class {className} : ISettings
    {{
        public string Greeting {{ get; set; }} = ""Hello"";

        public void OnUpdated()
        {{
        }}
    }}");

        public string TemplateFunctionsClass(string classNamespace, string className) => InNamespace(classNamespace, "using RalneRa.Apps;", $@"    public class {className}
    {{
        [ExcelFunction(Description = ""Greets the given name."")]
        public string {className}Hello([ExcelArgument(Description = ""Name to greet"")] string name) => ""Hello "" + name;
    }}");

        public string TemplateNewRibbonClass(string classNamespace, string className) => InNamespace(classNamespace, "using RalneRa.Apps;", $@"    public class {className} : RibbonBase
    {{
        public override string GetRibbonUI() => @""<customUI xmlns='http://schemas.microsoft.com/office/2006/01/customui'><ribbon><tabs>
<tab id='{className}Tab' label='{className}'><group id='{className}Group' label='{className}'>
<button id='{className}Button' label='Click me' onAction='{className}Button_Click' /></group></tab></tabs></ribbon></customUI>"";

        public void {className}Button_Click()
        {{
        }}
    }}");

        public string TemplateContextCommandClass(string classNamespace, string className) => InNamespace(classNamespace, "using RalneRa.Apps;", $@"    public class {className} : ContextMenuCommand
    {{
        public {className}() : base(""{className}"")
        {{
        }}

        public override void Execute()
        {{
        }}
    }}");

        public string TemplateShortcutBindingClass(string classNamespace, string className) => InNamespace(classNamespace, "using System.Windows.Input;\r\nusing RalneRa.Apps.Contract;", $@"    public class {className} : ShortcutBinding
    {{
        public override string Name => ""{className}"";

        public override Key Key => Key.F12;

        public override ModifierKeys ModifierKeys => ModifierKeys.Control | ModifierKeys.Shift;

        public override void Execute()
        {{
        }}
    }}");

        public string TemplateWorkbookDataContextClass(string fileNamespace, string fileName, IDataContext context)
        {
            var tables = context.Tables.Select(t => (table: t, name: t.Name.EscapeName())).ToList();
            var properties = tables.Select(t => $@"
        public {t.name}Table {t.name} => new {t.name}Table(this.GetTable(""{t.table.Name}""), new RelationshipNavigator(this));");
            return InNamespace(fileNamespace, "using RalneRa.Apps.Contract;\r\nusing RalneRa.Data;", $@"    public class {fileName} : WorkbookDataContext
    {{
        public {fileName}(IWorkbookAccessor workbookAccessor, ISyncRunner syncRunner, IWorkbookDataEventsSource eventsSource)
            : base(workbookAccessor, syncRunner, eventsSource)
        {{
        }}
{string.Concat(properties)}
    }}
{string.Concat(tables.Select(t => TableAccessorClasses(t.table)))}");
        }

        public string TemplateTableAccessorClass(ITabular table, string classNamespace) => InNamespace(classNamespace, "using RalneRa.Data;", TableAccessorClasses(table));

        private static string TableAccessorClasses(ITabular table)
        {
            var name = table.Name.EscapeName();
            var properties = table.Columns.Where(c => !c.IsHidden).Select(c =>
            {
                var type = CodeGenHelper.GetTypeName(c.DataType.BclType);
                return $@"
        public {type} {c.Name.EscapeName()} {{ get => ({type})this[@""{c.Name.Replace("\"", "\"\"")}""]; set => this[@""{c.Name.Replace("\"", "\"\"")}""] = value; }}";
            });
            return $@"
    public class {name}Table : TableAccessor<ITabular, {name}Row>
    {{
        public {name}Table(ITabular tabular, RelationshipNavigator navigator) : base(tabular, navigator)
        {{
        }}

        protected override {name}Row CreateRow(ITabularRow tabularRow, RelationshipNavigator navigator) => new {name}Row(tabularRow, navigator);
    }}

    public class {name}Row : RowAccessor
    {{
        public {name}Row(ITabularRow row, RelationshipNavigator navigator) : base(row, navigator)
        {{
        }}
{string.Concat(properties)}
    }}
";
        }

        public string TemplateCSVDataContextClass(string fileNamespace, string fileName) => InNamespace(fileNamespace, "using RalneRa.Data.CSV;", $@"    public class {fileName} : CsvDataContext
    {{
        // the folder whose CSV files this context exposes as tables, one for each file
        public {fileName}() : base(@""C:\Data"")
        {{
        }}
    }}");

        public string TemplateMondayDataContextFile(string fileNamespace, string fileName) => DataContextClass(fileNamespace, fileName, "using RalneRa.Data.Monday;", @"
        // the API key of your monday.com account and the board this context exposes as a table
        private const string ApiKey = """";
        private const long BoardId = 0;

        protected override async Task<IReadOnlyCollection<ITabular>> CreateTablesAsync(CancellationToken cancellationToken)
        {
            var service = new MondayService(ApiKey);
            return new ITabular[] { new TabularMonday(service, await service.GetBoardAsync(BoardId, null, cancellationToken), false, null) };
        }");

        public string TemplateAirTableDataContextFile(string fileNamespace, string fileName) => DataContextClass(fileNamespace, fileName, "using RalneRa.Data.AirTable;\r\nusing RalneRa.Data.AirTable.Api;", @"
        // the API key, the base and the table this context exposes, with the fields it reads
        private const string ApiKey = """";
        private const string BaseId = """";
        private static readonly AirTableTableInfo Table = new AirTableTableInfo { Id = """", Name = ""Table1"", Fields = new List<FieldInfo>() };

        protected override Task<IReadOnlyCollection<ITabular>> CreateTablesAsync(CancellationToken cancellationToken)
            => Task.FromResult<IReadOnlyCollection<ITabular>>(new ITabular[] { new TabularAirtable(new AirtableClient(ApiKey), BaseId, Table, new[] { Table }) });");

        public string TemplateGoogleSheetsDataContextFile(string fileNamespace, string fileName) => DataContextClass(fileNamespace, fileName, "using RalneRa.Data.GoogleSheets;", @"
        // the API key and the spreadsheet whose sheet this context exposes as a table
        private const string ApiKey = """";
        private const string SpreadsheetId = """";

        protected override Task<IReadOnlyCollection<ITabular>> CreateTablesAsync(CancellationToken cancellationToken)
            => Task.FromResult<IReadOnlyCollection<ITabular>>(new ITabular[] { new TabularGoogleSheets(SpreadsheetId, ""Sheet1"", ApiKey) });");

        private static string DataContextClass(string fileNamespace, string fileName, string usings, string members) => InNamespace(fileNamespace,
            "using System.Collections.Generic;\r\nusing System.Threading;\r\nusing System.Threading.Tasks;\r\nusing RalneRa.Data;\r\n" + usings, $@"    public class {fileName} : DynamicDataContext
    {{{members}
    }}");

        public string TemplateScriptComponentClass(string namespaceName, string className, string engineBuilderTypeName, string scriptConnectionName, string query,
            IEnumerable<string> triggers, IEnumerable<PPParameterInfo> parameterInfos, string tablesFilter, bool includeHiddenColumns)
            => ScriptClass(namespaceName, className, engineBuilderTypeName, scriptConnectionName, query, tablesFilter, includeHiddenColumns, string.Concat(triggers.Select(t => $@"

        [EventHandler(""{t}"")]
        public Task On{t.EscapeName()}() => ExecuteQueryAsync();")));

        public string TemplateScriptFunctionClass(bool includeHeaders, string tableFilterString, bool includeHiddenColumns, string functionName, string namespaceName,
            string className, string engineBuilderTypeName, string scriptConnectionName, string query, IEnumerable<PPParameterInfo> parameterInfos)
            => ScriptClass(namespaceName, className, engineBuilderTypeName, scriptConnectionName, query, tableFilterString, includeHiddenColumns, $@"

        [ExcelFunction(Name = ""{functionName}"")]
        public async Task<object> {functionName.EscapeName()}({Parameters(parameterInfos)})
        {{
            var result = await ExecuteQueryAsync({Variables(parameterInfos)});{(includeHeaders ? @"
            return result;" : @"
            var values = new object[result.Rows.Count, result.Columns.Count];
            for (var i = 0; i < result.Rows.Count; i++)
                for (var j = 0; j < result.Columns.Count; j++)
                    values[i, j] = result.Rows[i][j];
            return values;")}
        }}");

        public string TemplateScriptQueryClass(string namespaceName, string className, string engineBuilderName, string connectionStringName, string tablesFilter,
            bool includeHiddenColumns, string contents, IEnumerable<PPParameterInfo> parameters, string resultTypeName)
            => ScriptClass(namespaceName, className, engineBuilderName, connectionStringName, contents, tablesFilter, includeHiddenColumns, $@"

        public async Task<{resultTypeName ?? "ITabular"}> ExecuteAsync({Parameters(parameters)})
        {{
            var result = await ExecuteQueryAsync({Variables(parameters)});
            return {(resultTypeName == null ? "result" : $"new {resultTypeName}(result, new RelationshipNavigator(dataContext))")};
        }}");

        private static string ScriptClass(string namespaceName, string className, string engineBuilderTypeName, string connectionName, string query, string tablesFilter,
            bool includeHiddenColumns, string members) => InNamespace(namespaceName, "using System.Threading.Tasks;\r\nusing RalneRa.Apps;\r\nusing RalneRa.Data;\r\nusing RalneRa.Engines;", $@"    public class {className} : ScriptComponentBase
    {{
        private readonly IDataContext dataContext;

        public {className}({engineBuilderTypeName} engineBuilder, IDataContext dataContext) : base(engineBuilder, dataContext)
        {{
            this.dataContext = dataContext;
        }}

        public override string ConnectionName => ""{connectionName}"";

        public override bool IncludeHiddenColmns => {(includeHiddenColumns ? "true" : "false")};

        public override string Query => @""{query.Replace("\"", "\"\"")}"";

        public override string TablesFilterString => ""{tablesFilter}"";{members}
    }}");

        // Excel hands the arguments in as its own values; the engine takes them as they come
        private static string Parameters(IEnumerable<PPParameterInfo> parameters) => string.Join(", ", parameters.Select(p => $"object {p.Name.EscapeName()}"));

        private static string Variables(IEnumerable<PPParameterInfo> parameters) => string.Join(", ", parameters.Select(p => $@"new Variable(""{p.Name}"", {p.Name.EscapeName()})"));
    }
}
