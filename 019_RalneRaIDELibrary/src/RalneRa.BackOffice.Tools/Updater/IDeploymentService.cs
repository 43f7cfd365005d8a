/*
 * Declares what the updater code needs from a deployment source: the running version and product
 * name, and the release packages on offer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torbenex;

namespace RalneRa.IDE.Library.Services
{
	public interface IDeploymentServiceClient
	{
        Version CurrentVersion { get; }
        string ProductName { get; }
		Task<ReleasePackage> GetLatestPackageAsync();
        Task<IEnumerable<ReleasePackage>> GetPackagesAsync();
    }
}
