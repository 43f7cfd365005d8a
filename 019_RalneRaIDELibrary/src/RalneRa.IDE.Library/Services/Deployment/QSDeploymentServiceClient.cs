/*
 * Adapts the shared DeploymentClient to the IDE's deployment interface. Every query is for this
 * product's ID, and the prerelease preference is read from settings on each call, so a changed
 * setting applies to the next query.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torbenex.Client.Http;
using Torbenex;
using RalneRa.Licensing;
using RalneRa.UI.Panes.CodeEditor;

namespace RalneRa.IDE.Library.Services
{
    public class QSDeploymentServiceClient : IDeploymentServiceClient
    {
        private readonly DeploymentClient deploymentClient;
        private readonly GeneralSettings pluginSettings;
        /// <summary>
        /// Version and name come from IDE-wide globals, not from the deployment server.
        /// </summary>
        public Version CurrentVersion => IDEGlobals.CurrentVersion;
        public string ProductName => IDEGlobals.AddInName;

        public QSDeploymentServiceClient(DeploymentClient deploymentClient, GeneralSettings pluginSettings)
        {
            this.deploymentClient = deploymentClient;
            this.pluginSettings = pluginSettings;
        }        

        public Task<ReleasePackage> GetLatestPackageAsync()
        {
            return deploymentClient.GetLatestPackageAsync(QSLicenser.RalneRaProductId, pluginSettings.WatchPrereleaseUpdates);
        }

        public Task<IEnumerable<ReleasePackage>> GetPackagesAsync()
        {
            return deploymentClient.GetPackagesAsync(QSLicenser.RalneRaProductId, pluginSettings.WatchPrereleaseUpdates);
        }
    }
}
