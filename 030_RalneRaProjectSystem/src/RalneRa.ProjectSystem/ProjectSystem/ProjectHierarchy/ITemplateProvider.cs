/*
 * Produces source text for generated files, each method returning the full text for one class or
 * file. Most templates need only a namespace and a class or file name. The workbook data context
 * template also takes an IDataContext, and the table accessor template takes the table itself. All
 * three script templates take an engine builder name, a connection name, a table filter, a
 * hidden-column flag and parameter descriptions. ClassFileExtension gives the extension for the
 * generated text.
 */
using RalneRa.Data;
using RalneRa.Engines;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem
{
    public interface ITemplateProvider
    {
        string TemplateComponentClass(string classNamespace, string className);
        string TemplateNewClass(string classNamespace, string className);
        string TemplateSettingsClass(string classNamespace, string className);
        string TemplateApplicationClass(string classNamespace, string className);
        string TemplateWorkbookDataContextClass(string fileNamespace, string fileName, IDataContext context);

        string TemplateCSVDataContextClass(string fileNamespace, string fileName);

        /// <summary>
        /// No class name is passed, so any name in the output must come from the table or from the
        /// implementation.
        /// </summary>
        string TemplateTableAccessorClass(ITabular table, string classNamespace);

        string TemplateFunctionsClass(string classNamespace, string className);

        /// <summary>
        /// Of the script templates, only this one takes triggers.
        /// </summary>
        string TemplateScriptComponentClass(
            string namespaceName,
            string className,
            string engineBuilderTypeName,
            string scriptConnectionName,
            string query,
            IEnumerable<string> triggers,
            IEnumerable<PPParameterInfo> parameterInfos,
            string tablesFilter,
            bool includeHiddenColumns);

        /// <summary>
        /// Its parameter order differs from the other script templates: the flags and the function
        /// name come before the namespace and the class name, so positional calls need care.
        /// </summary>
        string TemplateScriptFunctionClass(
            bool includeHeaders,
            string tableFilterString,
            bool includeHiddenColumns,
            string functionName,
            string namespaceName,
            string className,
            string engineBuilderTypeName,
            string scriptConnectionName,
            string query,
            IEnumerable<PPParameterInfo> parameterInfos);

        /// <summary>
        /// Here the query text is passed as contents and the connection as connectionStringName;
        /// only this template takes a result type name.
        /// </summary>
        string TemplateScriptQueryClass(
            string namespaceName,
            string className,
            string engineBuilderName,
            string connectionStringName,
            string tablesFilter,
            bool includeHiddenColumns,
            string contents,
            IEnumerable<PPParameterInfo> parameters,
            string resultTypeName);

        string TemplateNewRibbonClass(string classNamespace, string className);

        string TemplateContextCommandClass(string classNamespace, string className);

        string TemplateMondayDataContextFile(string fileNamespace, string fileName);

        string TemplateAirTableDataContextFile(string fileNamespace, string fileName);

        string TemplateGoogleSheetsDataContextFile(string fileNamespace, string fileName);


        string TemplateShortcutBindingClass(string classNamespace, string className);



        string ClassFileExtension { get; }
    }
}
