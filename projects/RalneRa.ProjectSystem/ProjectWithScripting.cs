using RalneRa.Apps.Contract;
using RalneRa.Engines;
using Torbenex.Client;
using Unity;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// An app project that also holds the interactive scripts.
    /// </summary>
    public abstract class ProjectWithScripting : AppProjectBase
    {
        protected ProjectWithScripting(IDataStore store, string name, ILicenseManager licenseManager, ICredentialsResolutionStrategy credentialsResolutionStrategy,
            ISyncRunner syncRunner, IUnityContainer unityContainer, ISQLCodeSettings sqlCodeSettings)
            : base(store, name, licenseManager, syncRunner, unityContainer)
        {
            CredentialsResolutionStrategy = credentialsResolutionStrategy;
            SqlCodeSettings = sqlCodeSettings;
        }

        protected ICredentialsResolutionStrategy CredentialsResolutionStrategy { get; }

        protected ISQLCodeSettings SqlCodeSettings { get; }
    }
}
