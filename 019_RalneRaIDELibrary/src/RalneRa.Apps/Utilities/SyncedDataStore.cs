/*
 * Keeps two data stores in separate processes in step over .NET Remoting IPC. Reads pass straight
 * to the wrapped cached store. Each change is applied locally and then reported to the linked
 * counterpart, which passes the notice to its own cache. The constructor decides the role: if a
 * store is already published under the name on the counterpart channel, the two are linked both
 * ways; if not, this instance publishes itself and waits for a later process to link to it.
 */
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Web;

namespace RalneRa.IDE.Library.Tools
{
	public class SyncedDataStore : RalneRa.Tools.MBRO, ICachedDataStore, IDataStore
	{
		/// <summary>
		/// Sub-store whose change notices use relative paths; it turns each into an absolute path
		/// before forwarding, so the outer store always receives full paths.
		/// </summary>
		private class SynchronizableRelativeDataStore : RelativeDataStore, ICachedDataStore
		{
			private readonly ICachedDataStore innerStore;
			public SynchronizableRelativeDataStore(ICachedDataStore innerStore, string rootPath) : base(innerStore, rootPath)
			{ 
				this.innerStore = innerStore;
			}

			public void OnFileDeletedExternally(string path)
			{
				innerStore.OnFileDeletedExternally(ToAbsolutePath(path));
			}

			public void OnFileMovedExternally(string originalPath, string newPath)
			{
				innerStore.OnFileMovedExternally(ToAbsolutePath(originalPath), ToAbsolutePath(newPath));
			}

			public void OnFileWrittenExternally(string path)
			{
				innerStore.OnFileWrittenExternally(ToAbsolutePath(path));
			}

			public void OnFolderCreatedExternally(string path)
			{
				innerStore.OnFolderCreatedExternally(ToAbsolutePath(path));
			}

			public void OnFolderDeletedExternally(string path)
			{
				innerStore.OnFolderDeletedExternally(ToAbsolutePath(path));
			}

			public void OnFolderMovedExtenally(string originalPath, string newPath)
			{
				innerStore.OnFolderMovedExtenally(ToAbsolutePath(originalPath), ToAbsolutePath(newPath));
			}
		}

		public event EventHandler<PathEventArgs> FileWritten;
		public event EventHandler<PathEventArgs> FileDeleted;
		public event EventHandler<PathMovedEventArgs> FileMoved;
		public event EventHandler<PathEventArgs> FolderCreated;
		public event EventHandler<PathEventArgs> FolderDeleted;
		public event EventHandler<PathMovedEventArgs> FolderMoved;

		/// <summary>
		/// Static map of names this process has published, keyed by URL-encoded store name; the
		/// constructor uses it to find and dispose an earlier store published under the same name.
		/// </summary>
		private static Dictionary<string, SyncedDataStore> registrations = new Dictionary<string, SyncedDataStore>();
		
		private readonly ICachedDataStore inner;
		/// <summary>
		/// Null until a link is made; every mutating method skips notification while it is null.
		/// </summary>
		private SyncedDataStore counterpart;
		public SyncedDataStore(ICachedDataStore inner, string storeName, string counterpartChannel)
		{
			this.inner = inner;
			// Inner events are raised again with this wrapper as sender, so subscribers never see
			// the inner store.
			inner.FileWritten += (s, e) => this.FileWritten?.Invoke(this, e);
			inner.FileDeleted += (s, e) => this.FileDeleted?.Invoke(this, e);
			inner.FileMoved += (s, e) => this.FileMoved?.Invoke(this, e);
			inner.FolderCreated += (s, e) => this.FolderCreated?.Invoke(this, e);
			inner.FolderDeleted += (s, e) => this.FolderDeleted?.Invoke(this, e);
			inner.FolderMoved += (s, e) => this.FolderMoved?.Invoke(this, e);
			// The name becomes part of a remoting URI, so it is URL-encoded; for example "my
			// store" becomes "my+store".
			var safeStoreName = HttpUtility.UrlEncode(storeName);
			try
			{ 
				// GetObject only builds a proxy without contacting anything, so the Ping below is
				// what proves a counterpart is listening; if it is not, the call throws and the
				// catch branch runs.
				var counterpart = (SyncedDataStore)Activator.GetObject(typeof(SyncedDataStore), $"ipc://{counterpartChannel}/{safeStoreName}");
				counterpart.Ping();
				RegisterCounterpart(counterpart, true);
			} 
			catch
			{
				// Disposing the earlier holder of the name disconnects it before this instance is
				// published under the same name.
				if (registrations.TryGetValue(safeStoreName, out var existing))
					existing.Dispose();

				RemotingServices.Marshal(this, safeStoreName, typeof(SyncedDataStore));
				registrations[safeStoreName] = this;
			}
		}

		public void Ping() { }
		
		protected override void Dispose(bool disposing)
		{
			// Errors are swallowed because the other process may already be gone; unlinking it is
			// best effort.
			base.Dispose(disposing);
			
			try
			{
				counterpart?.RegisterCounterpart(null, false);
			}
			catch { }

			RemotingServices.Disconnect(this);
		}

		/// <summary>
		/// With registerBack true, the counterpart is told to point back at this instance. That
		/// back call passes false, so the exchange stops after one round trip instead of recursing.
		/// </summary>
		public void RegisterCounterpart(SyncedDataStore counterpart, bool registerBack)
		{
			this.counterpart = counterpart;
			if (registerBack)
			{
				counterpart.RegisterCounterpart(this, false);
			}
		}

		public string Kind => inner.Kind;

		public IPathResolver PathResolver => inner.PathResolver;

		public void CreateFolder(string path)
		{
			// The local store changes first, so the counterpart is only notified after the change
			// has succeeded.
			inner.CreateFolder(path);
			counterpart?.OnFolderCreatedExternally(path);
		}

		public void DeleteFile(string path)
		{
			inner.DeleteFile(path);
			counterpart?.OnFileDeletedExternally(path);
		}

		public void DeleteFolder(string path)
		{
			inner.DeleteFolder(path);
			counterpart?.OnFolderDeletedExternally(path);
		}

		public bool FileExists(string path) => inner.FileExists(path);


		public bool FolderExists(string path) => inner.FolderExists(path);


		public IEnumerable<string> GetFiles(string folderPath) => inner.GetFiles(folderPath);


		public IEnumerable<string> GetFilesRecursive(string folderPath) => inner.GetFilesRecursive(folderPath);


		public IEnumerable<string> GetFolders(string path) => inner.GetFolders(path);


		public DateTime GetLastChangedTime(string filePath) => inner.GetLastChangedTime(filePath);


		public Rid GetRid(string path) => inner.GetRid(path);

		public void MoveFile(string path, string newPath)
		{
			inner.MoveFile(path, newPath);
			counterpart?.OnFileMovedExternally(path, newPath);
		}
		
		public void MoveFolder(string originalPath, string newPath)
		{
			inner.MoveFolder(originalPath, newPath);
			counterpart?.OnFolderMovedExtenally(originalPath, newPath);
		}

		public byte[] ReadAsBytes(string filePath) => inner.ReadAsBytes(filePath);

		public string ReadAsString(string filePath) => inner.ReadAsString(filePath);

		public void Save(string filePath, string content)
		{
			inner.Save(filePath, content);
			counterpart?.OnFileWrittenExternally(filePath);
		}

		public void Save(string filePath, byte[] content)
		{
			inner.Save(filePath, content);
			counterpart?.OnFileWrittenExternally(filePath);
		}

		/// <summary>
		/// Relative sub-stores wrap this wrapper, not inner, so their writes also reach the
		/// counterpart.
		/// </summary>
		public IDataStore Sub(string childFolderPath) => new SynchronizableRelativeDataStore(this, childFolderPath);

		
		public void OnFileWrittenExternally(string path)
		{
			// The parent folder is reported first if the local cache lacks it, so a file written
			// remotely in a new folder gets a parent entry.
			var parentFolder = PathResolver.GetParent(path);
			if (!inner.FolderExists(parentFolder))
			{ 
				((ICachedDataStore)inner).OnFolderCreatedExternally(parentFolder);
			}
			((ICachedDataStore)inner).OnFileWrittenExternally(path);
		}

		public void OnFileDeletedExternally(string path)
		{
			((ICachedDataStore)inner).OnFileDeletedExternally(path);
		}

		public void OnFileMovedExternally(string originalPath, string newPath)
		{
			((ICachedDataStore)inner).OnFileMovedExternally(originalPath, newPath);
		}

		public void OnFolderCreatedExternally(string path)
		{
			((ICachedDataStore)inner).OnFolderCreatedExternally(path);
		}

		public void OnFolderDeletedExternally(string path)
		{
			((ICachedDataStore)inner).OnFolderDeletedExternally(path);
		}

		public void OnFolderMovedExtenally(string originalPath, string newPath)
		{
			((ICachedDataStore)inner).OnFolderMovedExtenally(originalPath, newPath);
		}
	}
}
