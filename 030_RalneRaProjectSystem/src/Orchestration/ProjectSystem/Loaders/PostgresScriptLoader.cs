/*
 * Connects Postgres script files to the project loader. The loader declares the "pgs" extension
 * and PostgresEngineBuilder as its engine builder type. CreateItem turns each path into a
 * PostgreSQLScript using the services captured at construction.
 */
using Jot;
using Torbenex.Client;
using RalneRa.Engines;
using RalneRa.Lang;
using RalneRa.ProjectSystem.ProjectServices;
using System;

namespace RalneRa.ProjectSystem
{
    internal class PostgresScriptLoader : SQLScriptLoaderBase
    {
        private readonly ProjectWithScripting module;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        private readonly ISQLCodeSettings sqlCodeSettings;

        public PostgresScriptLoader(ProjectWithScripting module, IDataContextService dataContextService, ICredentialsResolutionStrategy credentialsResolutionStrategy, Tracker tracker, Func<ITemplateProvider> templateProviderGetter, ILicenseManager licenseManager, ISQLCodeSettings sqlCodeSettings) : base(module, tracker, templateProviderGetter, licenseManager)
        {
            this.module = module;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
            this.sqlCodeSettings = sqlCodeSettings;
        }

        protected override string FileExtension => "pgs";

        /// <summary>
        /// Each new script gets its own path but shares this loader's module, data-context,
        /// credentials, license and settings instances.
        /// </summary>
        protected override ProjectItem CreateItem(string path)
        {
            return new PostgreSQLScript(sqlCodeSettings, module, dataContextService, credentialsResolutionStrategy, licenseManager, path);
        }

        protected override Type EngineBuilderType => typeof(PostgresEngineBuilder);
    }
}
