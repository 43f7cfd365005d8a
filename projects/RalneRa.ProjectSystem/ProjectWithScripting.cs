using System;
using System.Collections.Generic;
using Jot;
using RalneRa.Apps.Contract;
using RalneRa.Engines;
using Torbenex.Client;
using Unity;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// An app project that also holds the interactive scripts: it loads and saves them (their loaders generate the code-behind classes
    /// of the SQL scripts) and creates new ones for the IDE's connect commands.
    /// </summary>
    public abstract class ProjectWithScripting : AppProjectBase
    {
        private readonly ILicenseManager licenseManager;

        protected ProjectWithScripting(IDataStore store, string name, ILicenseManager licenseManager, ICredentialsResolutionStrategy credentialsResolutionStrategy,
            ISyncRunner syncRunner, IUnityContainer unityContainer, ISQLCodeSettings sqlCodeSettings)
            : base(store, name, licenseManager, syncRunner, unityContainer)
        {
            this.licenseManager = licenseManager;
            CredentialsResolutionStrategy = credentialsResolutionStrategy;
            SqlCodeSettings = sqlCodeSettings;
        }

        protected ICredentialsResolutionStrategy CredentialsResolutionStrategy { get; }

        protected ISQLCodeSettings SqlCodeSettings { get; }

        protected override void DoInitialize(List<IFileTypeHandler> handlers)
        {
            base.DoInitialize(handlers);
            var tracker = Container.Resolve<Tracker>();
            Func<ITemplateProvider> templateProvider = () => TemplateProvider;
            handlers.Add(new SQLiteScriptLoader(this, DataContextService, CredentialsResolutionStrategy, tracker, templateProvider, licenseManager, SqlCodeSettings));
            handlers.Add(new PostgresScriptLoader(this, DataContextService, CredentialsResolutionStrategy, tracker, templateProvider, licenseManager, SqlCodeSettings));
            handlers.Add(new MySQLScriptLoader(this, DataContextService, CredentialsResolutionStrategy, tracker, templateProvider, licenseManager, SqlCodeSettings));
            handlers.Add(new MsSQLScriptLoader(this, tracker, templateProvider, licenseManager, CreateMsSqlScript));
            handlers.Add(new OdbcScriptLoader(this, DataContextService, CredentialsResolutionStrategy, tracker, templateProvider, licenseManager, SqlCodeSettings));
            handlers.Add(new OracleScriptLoader(this, DataContextService, CredentialsResolutionStrategy, tracker, templateProvider, licenseManager, SqlCodeSettings));
            handlers.Add(new SnowflakeSQLScriptLoader(this, DataContextService, CredentialsResolutionStrategy, tracker, templateProvider, licenseManager, SqlCodeSettings));
            handlers.Add(new CSScriptLoader(this, tracker, CreateCSScript));
        }

        /// <summary>
        /// Lets a project prepare the SQLite engine of its SQLite scripts (see <see cref="SQLiteScript.AddEngineCustomizer"/>).
        /// </summary>
        public virtual void CustomizeSQLiteScript(SQLiteScript script)
        {
        }

        public SQLiteScript NewSQLiteScript()
        {
            var script = new SQLiteScript(SqlCodeSettings, this, DataContextService, CredentialsResolutionStrategy, licenseManager);
            CustomizeSQLiteScript(script);
            return script;
        }

        public PostgreSQLScript NewPostgreSQLScript() => new PostgreSQLScript(SqlCodeSettings, this, DataContextService, CredentialsResolutionStrategy, licenseManager);

        public MySQLScript NewMySqlScript() => new MySQLScript(SqlCodeSettings, this, DataContextService, CredentialsResolutionStrategy, licenseManager);

        public MsSQLScript NewMsSqlScript() => CreateMsSqlScript(null);

        public OdbcScript NewOdbcScript() => new OdbcScript(SqlCodeSettings, this, DataContextService, CredentialsResolutionStrategy, licenseManager);

        public OracleScript NewOracleScript() => new OracleScript(SqlCodeSettings, this, DataContextService, CredentialsResolutionStrategy, licenseManager);

        public SnowflakeSQLScript NewSnowlakeSqlScript() => new SnowflakeSQLScript(SqlCodeSettings, this, DataContextService, CredentialsResolutionStrategy, licenseManager);

        public CSScript NewCSScript() => CreateCSScript(null);

        private MsSQLScript CreateMsSqlScript(string path) => new MsSQLScript(SqlCodeSettings, this, DataContextService, CredentialsResolutionStrategy, licenseManager, path);

        private CSScript CreateCSScript(string path)
            => new CSScript(this, ReferencesCollection, TypeGeneratorService, DataContextService, ShadowFileAccessor, AssemblyLoader, Container, licenseManager, path);
    }
}
