/*
 * Fetches the latest package and returns it only if its version is strictly newer: 2.1.0 against a
 * running 2.0.5 yields the package, while equal versions yield None.
 */
using System.Threading.Tasks;
using RalneRa.Tools;
using Torbenex;

namespace RalneRa.IDE.Library.Services
{
    public static class IDeploymentServiceClientExtensions
	{
        public static async Task<Option<ReleasePackage>> TryGetUpdateAsync(this IDeploymentServiceClient client)
        {
			var latestPackage = await client.GetLatestPackageAsync();
            if (new System.Version(latestPackage.Version) > client.CurrentVersion)
			{
                return latestPackage;
            }

            return None.Value;
        }
	}
}
