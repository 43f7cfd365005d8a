/*
 * After a SQL script item is saved, this loader regenerates companion code files from it. It
 * parses the script, picks a class template by the routine kind the parse reports, and writes the
 * generated class into a ".g" code file beside the script. For queries with result data it also
 * adds a ".g.Types" accessor file. Other files under the script's nesting path that were not
 * written this round are then deleted from the store. Derived types supply only the engine builder
 * type, and any exception during generation is logged rather than rethrown, so the base save
 * stands.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NLog;

using Jot;

using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Runtime;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Engines;
using RalneRa.Tools;
using Torbenex.Client;
using Torbenex;

namespace RalneRa.ProjectSystem
{
    abstract class SQLScriptLoaderBase : GenericLoaderBase
    {
        private readonly ProjectWithScripting module;
        private readonly Func<ITemplateProvider> templateProviderGetter;
        private readonly ILicenseManager licenseManager;

        /// <summary>
        /// Only the Name of this type is used, passed as the engine builder type name into every
        /// template.
        /// </summary>
        protected abstract Type EngineBuilderType { get; }

        public SQLScriptLoaderBase(ProjectWithScripting module, Tracker tracker, Func<ITemplateProvider> templateProviderGetter, ILicenseManager licenseManager)
            : base(module, tracker)
        {
            this.module = module;
            this.templateProviderGetter = templateProviderGetter;
            this.licenseManager = licenseManager;
        }

        public override void Save(ProjectItem item, IDataStore store)
        {
            // Runs first, so the script itself is persisted even when generation stops early or
            // fails.
            base.Save(item, store);

            try
            {
                SQLScriptBase script = item as SQLScriptBase;
                var parseResult = SQLPreprocessor.Parse(script.Contents);
                // When the parse finds no routine kind, no code is generated and the cleanup below
                // is skipped, so existing files under the nesting path stay.
                if (parseResult.RoutineKind == RoutineKind.None)
                {
                    return;
                }

                try
                {
                    // Without access to the SQL development feature, generation is skipped and the
                    // exception is dropped without logging.
                    licenseManager.EnsureAccess(Features.SQLDevelopment);
                }
                catch
                {
                    return;
                }

                IPathResolver pathResolver = this.module.PathResolver;
                // The namespace comes from the folder that contains the item, not from the item's
                // own path.
                string ns = this.module.GetFolderNamespace(pathResolver.GetParent(item.Path));
                string name = CodeGenHelper.EscapeName(item.Name);
                string engineBuilderType = this.EngineBuilderType.Name;
                string tableFilter = script.TableFilter.ToString();

                var templateProvider = this.templateProviderGetter();

                string contents = "";
                if (parseResult.RoutineKind == RoutineKind.Trigger)
                {
                    contents = templateProvider.TemplateScriptComponentClass(
                        namespaceName: ns,
                        className: name,
                        engineBuilderTypeName: engineBuilderType,
                        scriptConnectionName: script.ConnectionStringName,
                        query: script.Contents,
                        triggers: parseResult.Triggers,
                        parameterInfos: parseResult.Parameters,
                        tablesFilter: tableFilter,
                        includeHiddenColumns: script.IncludeHiddenColumns);
                }
                else if (parseResult.RoutineKind == RoutineKind.Function)
                {
                    contents = templateProvider.TemplateScriptFunctionClass(
                        includeHeaders: parseResult.IncludeHaders,
                        tableFilterString: tableFilter,
                        includeHiddenColumns: script.IncludeHiddenColumns,
                        functionName: parseResult.RoutineName,
                        namespaceName: ns,
                        className: name,
                        engineBuilderTypeName: engineBuilderType,
                        scriptConnectionName: script.ConnectionStringName,
                        query: script.Contents,
                        parameterInfos: parseResult.Parameters);
                }
                else if (parseResult.RoutineKind == RoutineKind.Query)
                {
                    // A result type name is passed only when the script has a Result; for example,
                    // an item named Orders gets OrdersDataTable.
                    contents = templateProvider.TemplateScriptQueryClass(
                        namespaceName: ns,
                        className: name,
                        engineBuilderName: engineBuilderType,
                        connectionStringName: script.ConnectionStringName,
                        tablesFilter: tableFilter,
                        includeHiddenColumns: script.IncludeHiddenColumns,
                        contents: script.Contents,
                        parameters: parseResult.Parameters,
                        resultTypeName: script.Result == null ? null : name + "DataTable");
                }
                else
                {
                    // Any other routine kind ends in the outer catch and is only logged.
                    throw new NotSupportedException();
                }

                // Holds every path written in this save so the cleanup can spare it; comparison
                // ignores letter case.
                var generatedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // For example, an item named Orders gives an Orders.g file with the template's
                // class extension under the script's nesting path.
                string codeBehindFilePath = pathResolver.ConstructPath(script.NestingPath, name + ".g", templateProvider.ClassFileExtension);
                generatedFiles.Add(codeBehindFilePath);

                // An existing code-behind file is overwritten and saved, otherwise one is added,
                // so repeated saves reuse the same item.
                script.Project.TryGetItem<CodeFile>(codeBehindFilePath).Do(
                    cf => { cf.Contents = contents; cf.Save(); },
                    () => script.Project.AddCodeFile(codeBehindFilePath, contents));

                var dataTable = script.Result?.Data;
                var tableAccessor = (dataTable as TabularDbReader);
                // Only queries whose result has data get an accessor; the table is renamed first,
                // for example to OrdersData.
                if(dataTable != null && parseResult.RoutineKind == RoutineKind.Query)
                {
                    tableAccessor.SetName(name + "Data");
                    var accessorFileName = store.PathResolver.ConstructPath(script.NestingPath, name + ".g.Types", templateProvider.ClassFileExtension);
                    generatedFiles.Add(accessorFileName);

                    var accessorContents = templateProvider.TemplateTableAccessorClass(dataTable, classNamespace: ns);
                    // Unlike the code-behind, this always goes through AddCodeFile, with no lookup
                    // for an existing item.
                    script.Project.AddCodeFile(accessorFileName, accessorContents);
                }

                // Deletes each store file under the nesting path not in the generated set, so a
                // leftover .g.Types file goes once the script stops being a query or loses its
                // result.
                store.GetFiles(script.NestingPath).Where(f => !generatedFiles.Contains(f)).ForEach(store.DeleteFile);
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"Failed to generate script classes. ");
            }
        }

        /// <summary>
        /// Shared by all loader instances and named after this base class, whichever subclass logs.
        /// </summary>
        static NLog.ILogger logger = NLog.LogManager.GetLogger(nameof(SQLScriptLoaderBase));
    }
}
