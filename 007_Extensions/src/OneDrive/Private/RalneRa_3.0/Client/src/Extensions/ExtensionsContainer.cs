/*
 * Wraps a PackageContainer whose store defaults to an Extensions folder under application data,
 * and places each extension's lib and content files in one folder named after the package's
 * metadata name. Adding and removing both reload the catalog from the store before acting.
 * Removing with artifacts also deletes that package folder once the inner container has removed
 * the package.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using RalneRa.NuGet;
using RalneRa.Tools;

namespace RalneRa.Runtime.Client
{
	public class ExtensionsContainer : IPackageContainer
	{
		private readonly PackageContainer packageContainer;

		public ExtensionsContainer() : this(FolderAccessor.Appdata().Sub("Extensions").Path)
		{
		}

		public ExtensionsContainer(string path) : this(new FileDataStore(path))
		{
		}

		private ExtensionsContainer(IDataStore store)
		{
			// The same resolver serves as both the lib-folder and the content-folder function, so
			// every file of a package lands under one folder.
			packageContainer = new PackageContainer(store, GetDestinationFolderName, GetDestinationFolderName);
			Store = store;
		}

		public IDataStore Store { get; }

		public virtual async Task AddPackageAsync(Dependency dependency)
		{
			packageContainer.ReloadCatalog();
			await packageContainer.AddPackageAsync(dependency);
		}

		public Dependency GetPackage(string name)
		{
			return packageContainer.GetPackage(name);
		}

		public IEnumerable<Dependency> GetPackagesList()
		{
			return packageContainer.GetPackagesList();
		}

		public virtual async Task RemovePackageAsync(string packageName, bool removeArtifacts)
		{
			ReloadCatalog();
			// The folder is worked out before the removal because the catalog entry, and with it
			// GetPackage, is gone afterwards; an unknown name throws here from the catalog
			// dictionary lookup.
			var directory = GetDestinationFolderName(GetPackage(packageName));
			await packageContainer.RemovePackageAsync(packageName, removeArtifacts);
			if (removeArtifacts)
			{
				try
				{
					// Any error while deleting the folder is swallowed, so the package stays
					// removed from the catalog even if the folder remains.
					Store.DeleteFolder(directory);
				}
				catch { }
			}
		}

		public string GetDestinationFolderName(Dependency dependency)
		{
			return dependency.Metadata.Name ?? "";
		}

		protected void ReloadCatalog()
		{
			packageContainer.ReloadCatalog();
		}

		public Rid GetRid(Dependency dependency) => packageContainer.GetRid(dependency);
	}
}
