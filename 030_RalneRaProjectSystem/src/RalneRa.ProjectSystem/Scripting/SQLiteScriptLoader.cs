/*
 * Creates SQLite script project items for files with the sqi extension. CreateItem builds a
 * SQLiteScript from the services injected here, then passes it to the owning project for
 * customization before returning it. The base loader receives the module, tracker, template
 * provider getter and license manager, and this class reports SQLiteEngineBuilder as its engine
 * builder type.
 */
using System;
using Torbenex.Client;
using RalneRa.Engines;
using RalneRa.ProjectSystem.ProjectServices;

namespace RalneRa.ProjectSystem
{
    class SQLiteScriptLoader : SQLScriptLoaderBase
    {
        private readonly ProjectWithScripting module;
        private readonly IDataContextService dataContextService;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;
        private readonly ILicenseManager licenseManager;
        private readonly ISQLCodeSettings sqlCodeSettings;

        public SQLiteScriptLoader(ProjectWithScripting module,
            IDataContextService dataContextService,
            ICredentialsResolutionStrategy credentialsResolutionStrategy, 
            Jot.Tracker tracker, 
            Func<ITemplateProvider> templateProviderGetter,
            ILicenseManager licenseManager, 
            ISQLCodeSettings sqlCodeSettings) : base(module, tracker, templateProviderGetter, licenseManager)
        {
            this.module = module;
            this.dataContextService = dataContextService;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
            this.licenseManager = licenseManager;
            this.sqlCodeSettings = sqlCodeSettings;
        }

        protected override string FileExtension => SQLiteScript.FileExtension;

        protected override ProjectItem CreateItem(string path)
        {
            var script = new SQLiteScript(sqlCodeSettings, module, dataContextService, credentialsResolutionStrategy, licenseManager, path);
                
            // Lets the project adjust the new script before it is returned to the base loader.
            module.CustomizeSQLiteScript(script);

            return script;
        }

        protected override Type EngineBuilderType => typeof(SQLiteEngineBuilder);
    }
}
