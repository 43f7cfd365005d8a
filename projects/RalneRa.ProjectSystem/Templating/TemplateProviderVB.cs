using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Data;
using RalneRa.Engines;
using RalneRa.ProjectSystem.Tools;

namespace RalneRa.ProjectSystem.Items.Templating
{
    public class TemplateProviderVB : ITemplateProvider
    {
        public string ClassFileExtension => "vb";

        private static string InNamespace(string classNamespace, string imports, string body) => $@"{imports}

Namespace {classNamespace}
{body}
End Namespace
";

        public string TemplateNewClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports System", $@"    Public Class {className}
    End Class");

        public string TemplateApplicationClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports RalneRa.Apps\r\nImports RalneRa.Apps.Contract", $@"    Public Class {className}
        Inherits AppBase

        Public Sub New(host As IAppHost)
            MyBase.New(host)
        End Sub
    End Class");

        public string TemplateComponentClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports RalneRa.Apps", $@"    Public Class {className}
        Inherits ComponentBase
    End Class");

        public string TemplateSettingsClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports RalneRa.Apps", $@"    Public Class {className}
        Implements ISettings

        Public Property Greeting As String = ""Hello""

        Public Sub OnUpdated() Implements ISettings.OnUpdated
        End Sub
    End Class");

        public string TemplateFunctionsClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports RalneRa.Apps", $@"    Public Class {className}
        <ExcelFunction(Description:=""Greets the given name."")>
        Public Function {className}Hello(<ExcelArgument(Description:=""Name to greet"")> name As String) As String
            Return ""Hello "" & name
        End Function
    End Class");

        public string TemplateNewRibbonClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports RalneRa.Apps", $@"    Public Class {className}
        Inherits RibbonBase

        Public Overrides Function GetRibbonUI() As String
            Return ""<customUI xmlns='http://schemas.microsoft.com/office/2006/01/customui'><ribbon><tabs>"" &
                ""<tab id='{className}Tab' label='{className}'><group id='{className}Group' label='{className}'>"" &
                ""<button id='{className}Button' label='Click me' onAction='{className}Button_Click' /></group></tab></tabs></ribbon></customUI>""
        End Function

        Public Sub {className}Button_Click()
        End Sub
    End Class");

        public string TemplateContextCommandClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports RalneRa.Apps", $@"    Public Class {className}
        Inherits ContextMenuCommand

        Public Sub New()
            MyBase.New(""{className}"")
        End Sub

        Public Overrides Sub Execute()
        End Sub
    End Class");

        public string TemplateShortcutBindingClass(string classNamespace, string className) => InNamespace(classNamespace, "Imports System.Windows.Input\r\nImports RalneRa.Apps.Contract", $@"    Public Class {className}
        Inherits ShortcutBinding

        Public Overrides ReadOnly Property Name As String
            Get
                Return ""{className}""
            End Get
        End Property

        Public Overrides ReadOnly Property Key As Key
            Get
                Return Key.F12
            End Get
        End Property

        Public Overrides ReadOnly Property ModifierKeys As ModifierKeys
            Get
                Return ModifierKeys.Control Or ModifierKeys.Shift
            End Get
        End Property

        Public Overrides Sub Execute()
        End Sub
    End Class");

        public string TemplateWorkbookDataContextClass(string fileNamespace, string fileName, IDataContext context)
        {
            var tables = context.Tables.Select(t => (table: t, name: t.Name.EscapeName())).ToList();
            var properties = tables.Select(t => $@"

        Public ReadOnly Property {t.name} As {t.name}Table
            Get
                Return New {t.name}Table(Me.GetTable(""{t.table.Name}""), New RelationshipNavigator(Me))
            End Get
        End Property");
            return InNamespace(fileNamespace, "Imports RalneRa.Apps.Contract\r\nImports RalneRa.Data", $@"    Public Class {fileName}
        Inherits WorkbookDataContext

        Public Sub New(workbookAccessor As IWorkbookAccessor, syncRunner As ISyncRunner, eventsSource As IWorkbookDataEventsSource)
            MyBase.New(workbookAccessor, syncRunner, eventsSource)
        End Sub{string.Concat(properties)}
    End Class
{string.Concat(tables.Select(t => TableAccessorClasses(t.table)))}");
        }

        public string TemplateTableAccessorClass(ITabular table, string classNamespace) => InNamespace(classNamespace, "Imports RalneRa.Data", TableAccessorClasses(table));

        private static string TableAccessorClasses(ITabular table)
        {
            var name = table.Name.EscapeName();
            var properties = table.Columns.Where(c => !c.IsHidden).Select(c =>
            {
                var type = CodeGenHelper.GetTypeName(c.DataType.BclType, "VB");
                return $@"

        Public Property {c.Name.EscapeName()} As {type}
            Get
                Return CType(Me(""{c.Name}""), {type})
            End Get
            Set(value As {type})
                Me(""{c.Name}"") = value
            End Set
        End Property";
            });
            return $@"
    Public Class {name}Table
        Inherits TableAccessor(Of ITabular, {name}Row)

        Public Sub New(tabular As ITabular, navigator As RelationshipNavigator)
            MyBase.New(tabular, navigator)
        End Sub

        Protected Overrides Function CreateRow(tabularRow As ITabularRow, navigator As RelationshipNavigator) As {name}Row
            Return New {name}Row(tabularRow, navigator)
        End Function
    End Class

    Public Class {name}Row
        Inherits RowAccessor

        Public Sub New(row As ITabularRow, navigator As RelationshipNavigator)
            MyBase.New(row, navigator)
        End Sub{string.Concat(properties)}
    End Class
";
        }

        public string TemplateCSVDataContextClass(string fileNamespace, string fileName) => DataContextClass(fileNamespace, fileName, "CSV files");

        public string TemplateMondayDataContextFile(string fileNamespace, string fileName) => DataContextClass(fileNamespace, fileName, "monday.com boards");

        public string TemplateAirTableDataContextFile(string fileNamespace, string fileName) => DataContextClass(fileNamespace, fileName, "AirTable tables");

        public string TemplateGoogleSheetsDataContextFile(string fileNamespace, string fileName) => DataContextClass(fileNamespace, fileName, "Google sheets");

        private static string DataContextClass(string fileNamespace, string fileName, string source) => InNamespace(fileNamespace,
            "Imports System.Collections.Generic\r\nImports System.Threading\r\nImports System.Threading.Tasks\r\nImports RalneRa.Data", $@"    Public Class {fileName}
        Inherits DynamicDataContext

        ' Return the {source} this context exposes as tables.
        Protected Overrides Function CreateTablesAsync(cancellationToken As CancellationToken) As Task(Of IReadOnlyCollection(Of ITabular))
            Return Task.FromResult(Of IReadOnlyCollection(Of ITabular))(New ITabular() {{}})
        End Function
    End Class");

        public string TemplateScriptComponentClass(string namespaceName, string className, string engineBuilderTypeName, string scriptConnectionName, string query,
            IEnumerable<string> triggers, IEnumerable<PPParameterInfo> parameterInfos, string tablesFilter, bool includeHiddenColumns)
            => ScriptClass(namespaceName, className, engineBuilderTypeName, scriptConnectionName, query, tablesFilter, includeHiddenColumns, string.Concat(triggers.Select(t => $@"

        <EventHandler(""{t}"")>
        Public Function On{t.EscapeName()}() As Task
            Return ExecuteQueryAsync()
        End Function")));

        public string TemplateScriptFunctionClass(bool includeHeaders, string tableFilterString, bool includeHiddenColumns, string functionName, string namespaceName,
            string className, string engineBuilderTypeName, string scriptConnectionName, string query, IEnumerable<PPParameterInfo> parameterInfos)
            => ScriptClass(namespaceName, className, engineBuilderTypeName, scriptConnectionName, query, tableFilterString, includeHiddenColumns, $@"

        <ExcelFunction(Name:=""{functionName}"")>
        Public Async Function {functionName.EscapeName()}({Parameters(parameterInfos)}) As Task(Of Object)
            Dim result = Await ExecuteQueryAsync({Variables(parameterInfos)}){(includeHeaders ? @"
            Return result" : @"
            Dim values(result.Rows.Count - 1, result.Columns.Count - 1) As Object
            For i = 0 To result.Rows.Count - 1
                For j = 0 To result.Columns.Count - 1
                    values(i, j) = result.Rows(i)(j)
                Next
            Next
            Return values")}
        End Function");

        public string TemplateScriptQueryClass(string namespaceName, string className, string engineBuilderName, string connectionStringName, string tablesFilter,
            bool includeHiddenColumns, string contents, IEnumerable<PPParameterInfo> parameters, string resultTypeName)
            => ScriptClass(namespaceName, className, engineBuilderName, connectionStringName, contents, tablesFilter, includeHiddenColumns, $@"

        Public Async Function ExecuteAsync({Parameters(parameters)}) As Task(Of {resultTypeName ?? "ITabular"})
            Dim result = Await ExecuteQueryAsync({Variables(parameters)})
            Return {(resultTypeName == null ? "result" : $"New {resultTypeName}(result, New RelationshipNavigator(dataContext))")}
        End Function");

        private static string ScriptClass(string namespaceName, string className, string engineBuilderTypeName, string connectionName, string query, string tablesFilter,
            bool includeHiddenColumns, string members) => InNamespace(namespaceName, "Imports System.Threading.Tasks\r\nImports RalneRa.Apps\r\nImports RalneRa.Data\r\nImports RalneRa.Engines", $@"    Public Class {className}
        Inherits ScriptComponentBase

        Private ReadOnly dataContext As IDataContext

        Public Sub New(engineBuilder As {engineBuilderTypeName}, dataContext As IDataContext)
            MyBase.New(engineBuilder, dataContext)
            Me.dataContext = dataContext
        End Sub{Property("ConnectionName", "String", $"\"{connectionName}\"")}{Property("IncludeHiddenColmns", "Boolean", includeHiddenColumns ? "True" : "False")}{Property("Query", "String", $"\"{query.Replace("\"", "\"\"")}\"")}{Property("TablesFilterString", "String", $"\"{tablesFilter}\"")}{members}
    End Class");

        private static string Property(string name, string type, string value) => $@"

        Public Overrides ReadOnly Property {name} As {type}
            Get
                Return {value}
            End Get
        End Property";

        private static string Parameters(IEnumerable<PPParameterInfo> parameters) => string.Join(", ", parameters.Select(p => $"{p.Name.EscapeName()} As {CodeGenHelper.GetTypeName(p.Type, "VB")}"));

        private static string Variables(IEnumerable<PPParameterInfo> parameters) => string.Join(", ", parameters.Select(p => $@"New Variable(""{p.Name}"", {p.Name.EscapeName()})"));
    }
}
