/*
 * Keeps a catalog of installed dependencies, keyed by metadata name, as JSON in a catalog file of
 * a data store. Files are copied into the store on add and deleted on remove, with reference
 * counting across the whole catalog. Each add or remove rewrites the catalog file and raises
 * PackageOperationCompleted with the affected store paths. Outside writes to the catalog file,
 * reported by the store's FileWritten event, reload the in-memory catalog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalneRa.Apps.Contract;
using RalneRa.NuGet;
using RalneRa.Tools;

namespace RalneRa.Runtime.Client
{
	public class PackageOperationEventArgs : EventArgs
	{
		public PackageOperationEventArgs(IEnumerable<string> files)
		{
			Files = files;
		}

		public IEnumerable<string> Files { get; }
	}

	public class PackageContainer : IPackageContainer
	{
		public event EventHandler<PackageOperationEventArgs> PackageOperationCompleted;

		public static string CatalogFilePath = "dependencies.cat";
		/// <summary>
		/// Built on first access by reading the catalog file; ReloadCatalog later clears and
		/// refills this same dictionary instance.
		/// </summary>
		private readonly Lazy<IDictionary<string, Dependency>> catalogLazy;
		private readonly Func<Dependency, string> getContentFolder;
		private readonly Func<Dependency, string> getLibFolder;
		/// <summary>
		/// Set only while SaveCatalog writes, so a FileWritten for the catalog raised during that
		/// write does not reload it.
		/// </summary>
		private bool weAreSaving = false;

		public PackageContainer(IDataStore store, Func<Dependency, string> getLibFolder, Func<Dependency, string> getContentFolder)
		{
			Store = store;
			this.getLibFolder = getLibFolder;
			this.getContentFolder = getContentFolder;

			Store.FileWritten += Store_FileWritten;

			catalogLazy = new Lazy<IDictionary<string, Dependency>>(() =>
			{
				var catalog = new Dictionary<string, Dependency>();
				ReloadCatalog(catalog);
				return catalog;
			});
		}

		private void Store_FileWritten(object sender, PathEventArgs e)
		{
			if (!weAreSaving && e.Path == CatalogFilePath) ReloadCatalog();
		}

		protected IDataStore Store { get; }

		public Rid GetRid(Dependency dependency)
		{
			var libFolder = getLibFolder(dependency);
			return Store.GetRid(libFolder);
		}

		public virtual async Task AddPackageAsync(Dependency dependency)
		{
			//Remove previously installed version if present
			if (catalogLazy.Value.ContainsKey(dependency.Metadata.Name))
				await RemovePackageAsync(dependency.Metadata.Name, false);

			var libFolder = getLibFolder(dependency);
			var contentFolder = getContentFolder(dependency);

			var filesAdded = new List<string>();

			// Source files are read from local disk with File.ReadAllBytes and written into the
			// store under the lib folder; their destination paths are collected for the completion
			// event.
			dependency.Components.SelectMany(c => c.LibFiles).ForEach(pfi =>
			{
				var destination = Store.PathResolver.CombinePath(libFolder, pfi.DestinationRelativePath);
				Store.Save(destination, File.ReadAllBytes(pfi.SourceAbsolutePathExpanded()));
				filesAdded.Add(destination);
			});

			dependency.Components.SelectMany(c => c.ContentFiles).ForEach(pfi =>
			{
				var destination = Store.PathResolver.CombinePath(contentFolder, pfi.DestinationRelativePath);
				Store.Save(destination, File.ReadAllBytes(pfi.SourceAbsolutePathExpanded()));
				filesAdded.Add(destination);
			});

			// Add throws on a duplicate name, which the earlier removal of any installed version
			// prevents.
			catalogLazy.Value.Add(dependency.Metadata.Name, dependency);
			SaveCatalog();

			OnPackageOperationCompleted(filesAdded);
		}

		public virtual Task RemovePackageAsync(string dependencyName, bool removeArtifacts)
		{
			// An unknown name throws KeyNotFoundException before anything is deleted.
			var dependency = catalogLazy.Value[dependencyName];

			// Counts how many components across every cataloged dependency share each package id
			// name, this dependency's own components included.
			var packageRefCounts = catalogLazy.Value.Values.SelectMany(p => p.Components).GroupBy(x => x.PackageId.Name).
				ToDictionary(g => g.Key, g => g.Count());
			var filesRemoved = new List<string>();

			var libFolder = getLibFolder(dependency);
			var contentFolder = getContentFolder(dependency);
			//For each package removing reference further
			dependency.Components.ForEach(p =>
			{
				//if refs count reaches zero, remove files itself
				if (packageRefCounts[p.PackageId.Name] == 1)
				{
					p.LibFiles.Select(f => Store.PathResolver.CombinePath(libFolder, f.DestinationRelativePath)).ForEach(f =>
					{
						Store.DeleteFile(f);
						filesRemoved.Add(f);
					});

					p.ContentFiles
						.Select(f => Store.PathResolver.CombinePath(contentFolder, f.DestinationRelativePath))
						.ForEach(f =>
						{
							Store.DeleteFile(f);
							filesRemoved.Add(f);
						});
				}
				else
				{
					// Another reference remains, so only the count drops: with component X in two
					// dependencies the count is 2, becomes 1 here, and X's files stay. If this
					// dependency listed X twice, the second occurrence would then see 1 and delete
					// the files.
					packageRefCounts[p.PackageId.Name]--;
				}
			});

			// Folders are pruned only after all deletions so that subfolders emptied by them are
			// removed too.
			DeleteFolderIfEmpty(libFolder);
			DeleteFolderIfEmpty(contentFolder);

			RemoveFromCatalog(dependencyName);

			OnPackageOperationCompleted(filesRemoved);
			return Task.CompletedTask;
		}

		private void OnPackageOperationCompleted(List<string> filesAffected)
		{
			PackageOperationCompleted?.Invoke(this, new PackageOperationEventArgs(filesAffected));
		}

		protected void RemoveFromCatalog(string name)
		{
			catalogLazy.Value.Remove(name);
			SaveCatalog();
		}

		public Dependency GetPackage(string packageName)
		{
			return catalogLazy.Value[packageName];
		}

		public IEnumerable<Dependency> GetPackagesList()
		{
			return catalogLazy.Value.Values;
		}

		public void ReloadCatalog()
		{
			ReloadCatalog(catalogLazy.Value);
		}

		private void ReloadCatalog(IDictionary<string, Dependency> catalog)
		{
			catalog.Clear();
			if (Store.FileExists(CatalogFilePath))
				try
				{
					// PopulateObject fills the existing dictionary; any read or parse failure is
					// swallowed, leaving whatever was filled so far, possibly nothing.
					JsonConvert.PopulateObject(Store.ReadAsString(CatalogFilePath), catalog);
				}
				catch { }
		}

		private void SaveCatalog()
		{
			var json = JsonConvert.SerializeObject(catalogLazy.Value);
			weAreSaving = true;
			try
			{
				Store.Save(CatalogFilePath, json);
			}
			finally
			{
				weAreSaving = false;
			}
		}

		private void DeleteFolderIfEmpty(string folder)
		{
			// Recurses bottom-up so that a parent emptied by deleting its child folders is itself
			// deleted; ToArray takes the folder list before any deletions.
			foreach (var f in Store.GetFolders(folder).ToArray())
			{
				DeleteFolderIfEmpty(f);
			}

			if (!Store.GetFiles(folder).Any() && !Store.GetFolders(folder).Any())
				Store.DeleteFolder(folder);
		}
	}
}
