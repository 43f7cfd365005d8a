/*
 * Specializes the shared SQL script loader for Oracle scripts by supplying the file extension, the
 * engine builder type and a factory that turns a path into an OracleScript item. The base class
 * gets the module, tracker, template provider getter and license manager; the data context,
 * credentials strategy and code settings are kept here only to be handed to each created script.
 */
using Torbenex.Client;
using Microsoft.CodeAnalysis.Text;
using RalneRa.Engines;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using System;

namespace RalneRa.ProjectSystem
{
    internal class OracleScriptLoader : SQLScriptLoaderBase
    {
        private readonly ProjectWithScripting module;
        private readonly RalneRa.ProjectSystem.ProjectServices.IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        private readonly ISQLCodeSettings sqlCodeSettings;

        /// <summary>
        /// licenseManager goes to both the base constructor and a field, because CreateItem also
        /// passes it to every OracleScript.
        /// </summary>
        public OracleScriptLoader(ProjectWithScripting module, RalneRa.ProjectSystem.ProjectServices.IDataContextService dataContextService, ICredentialsResolutionStrategy credentialsResolutionStrategy, Jot.Tracker tracker, Func<ITemplateProvider> templateProviderGetter, ILicenseManager licenseManager, ISQLCodeSettings sqlCodeSettings) : base(module, tracker, templateProviderGetter, licenseManager)
        {
            this.module = module;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
            this.sqlCodeSettings = sqlCodeSettings;
        }

        protected override string FileExtension => OracleScript.FileExtension;
        /// <summary>
        /// Each call builds a new OracleScript that shares the loader's stored services; only the
        /// path differs.
        /// </summary>
        protected override ProjectItem CreateItem(string path) => new OracleScript(sqlCodeSettings, module, dataContextService, credentialsResolutionStrategy, licenseManager, path);
        protected override Type EngineBuilderType => typeof(OracleEngineBuilder);
    }
}
