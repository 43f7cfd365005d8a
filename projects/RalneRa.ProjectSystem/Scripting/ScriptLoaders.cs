using System;
using Jot;
using RalneRa.Engines;
using Torbenex.Client;

namespace RalneRa.ProjectSystem
{
    internal class MsSQLScriptLoader : SQLScriptLoaderBase
    {
        private readonly Func<string, MsSQLScript> createScript;

        public MsSQLScriptLoader(ProjectWithScripting module, Tracker tracker, Func<ITemplateProvider> templateProviderGetter, ILicenseManager licenseManager,
            Func<string, MsSQLScript> createScript) : base(module, tracker, templateProviderGetter, licenseManager)
        {
            this.createScript = createScript;
        }

        protected override string FileExtension => MsSQLScript.FileExtension;

        protected override ProjectItem CreateItem(string path) => createScript(path);

        protected override Type EngineBuilderType => typeof(SqlServerEngineBuilder);
    }

    internal class CSScriptLoader : GenericLoaderBase
    {
        private readonly Func<string, CSScript> createScript;

        public CSScriptLoader(IProject module, Tracker tracker, Func<string, CSScript> createScript) : base(module, tracker)
        {
            this.createScript = createScript;
        }

        protected override string FileExtension => CSScript.FileExtension;

        protected override ProjectItem CreateItem(string path) => createScript(path);
    }
}
