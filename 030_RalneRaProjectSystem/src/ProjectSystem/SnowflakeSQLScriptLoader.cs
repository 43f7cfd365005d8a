/*
 * Supplies the Snowflake-specific parts of a SQL script loader: the base class receives the
 * project, tracker, template provider getter and license manager, while the remaining services are
 * kept here only so each created script item gets them. The three overrides give the file
 * extension, the item factory and the engine builder type.
 */
using System;
using static RalneRa.ProjectSystem.ProjectServices.ColumnUtils;
using Jot;
using RalneRa.Engines;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.UI;
using Torbenex.Client;
using RalneRa.Engines.Snowflake;

namespace RalneRa.ProjectSystem
{
    class SnowflakeSQLScriptLoader : SQLScriptLoaderBase
    {
        private readonly ProjectWithScripting module;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        private readonly ISQLCodeSettings sqlCodeSettings;

        public SnowflakeSQLScriptLoader(ProjectWithScripting module,
            IDataContextService dataContextService,
            ICredentialsResolutionStrategy credentialsResolutionStrategy,
            Tracker tracker, Func<ITemplateProvider> templateProviderGetter,
            ILicenseManager licenseManager,
            ISQLCodeSettings sqlCodeSettings)
            : base(module, tracker, templateProviderGetter,licenseManager)
        {
            // The module and license manager also go to the base constructor; keeping them here
            // lets CreateItem pass them on.
            this.module = module;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
            this.sqlCodeSettings = sqlCodeSettings;
        }

        protected override string FileExtension => SnowflakeSQLScript.FileExtension;
        /// <summary>
        /// Each call builds a new script for the given path, sharing the services captured at
        /// construction.
        /// </summary>
        protected override ProjectItem CreateItem(string path)
            => new SnowflakeSQLScript(sqlCodeSettings, module, dataContextService, credentialsResolutionStrategy, licenseManager, path);

        /// <summary>
        /// This returns a Type rather than an instance, so no builder is created here.
        /// </summary>
        protected override Type EngineBuilderType => typeof(SnowflakeSqlEngineBuilder);
    }
}
