using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Debugger;
using RalneRa.NuGet;
using RalneRa.NuGet.Pack;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using Torbenex.Client;

namespace RalneRa.ProjectSystem.ProjectServices.Implementation
{
    public abstract class ProjectBase : IProject, ISourceFileStore
    {
        protected const string LibFolderName = "lib";
        protected const string ContentFolderName = "Content";

        private ProjectState state;
        private PackageContainer nugetService;

        protected ProjectBase(IDataStore dataStore, ILicenseManager licenseManager)
        {
            DataStore = dataStore;
            state = new ReadyState(NavigateTo, false);
        }

        public event EventHandler Unloaded;
        public event EventHandler ConfigurationChanged;
        public event EventHandler StateChanged;
        public event EventHandler FolderStructureChanged;
        public event EventHandler<ItemEventArgs> ItemAdded;
        public event EventHandler<ItemModifiedEventArgs> ItemModified;
        public event EventHandler<ItemEventArgs> ItemSaved;
        public event EventHandler<ItemEventArgs> ItemDeleted;
        public event EventHandler<ItemMovedEventArgs> ItemMoved;
        public event EventHandler BuildCompleted;

        protected IDataStore DataStore { get; }

        public Rid SourceRid => DataStore.GetRid("");

        protected IItemsSystem ItemsSystem { get; private set; }

        protected IPackageContainer NugetService => nugetService;

        protected IShadowFileAccessor ShadowFileAccessor { get; private set; }

        public string BinFolderName => "bin";

        public IPathResolver PathResolver => DataStore.PathResolver;

        public ProjectConfiguration Configuration { get; private set; }

        public ProjectConfigFile ConfigFile { get; private set; }

        public IBreakpointStore BreakpointsStore { get; } = new BreakpointsStore();

        public ProjectState State => state;

        public void Initialize() => Initialize(false, Language.CSharp);

        public void Initialize(bool isNew, Language language)
        {
            ShadowFileAccessor = new ShadowFileAccessor(DataStore);
            nugetService = new PackageContainer(DataStore, d => LibFolderName, d => ContentFolderName);
            var handlers = new List<IFileTypeHandler>();
            DoInitialize(handlers);
            var itemsSystem = new ItemsSystem(DataStore, handlers,
                new StoredFileLoader(null, p => new ProjectItem(this, p)), new StoredFileLoader(null, p => new ProjectItem(this, p)));
            ItemsSystem = itemsSystem;
            itemsSystem.ItemAdded += (s, e) => ItemAdded?.Invoke(this, e);
            itemsSystem.ItemModified += (s, e) => ItemModified?.Invoke(this, e);
            itemsSystem.ItemSaved += ItemsSystem_ItemSaved;
            itemsSystem.ItemDeleted += (s, e) => ItemDeleted?.Invoke(this, e);
            itemsSystem.ItemMoved += (s, e) => ItemMoved?.Invoke(this, e);
            itemsSystem.FolderStructureChanged += (s, e) => FolderStructureChanged?.Invoke(this, e);
            itemsSystem.Initialize();

            ConfigFile = TryGetItem<ProjectConfigFile>(ProjectConfiguration.ConfigFileName).Reduce(() =>
            {
                var configFile = new ProjectConfigFile(this, ProjectConfiguration.ConfigFileName);
                InitializeDefaultConfigFile(configFile, language);
                return configFile;
            });
            Configuration = ConfigFile.GetConfiguration();
            if (!DataStore.FileExists(ConfigFile.Path))
                Save(ConfigFile);
            OnItemsInitialized(isNew);
        }

        protected virtual void DoInitialize(List<IFileTypeHandler> handlers)
        {
            handlers.Add(new ProjectConfigFileLoader(this));
            handlers.Add(new TxtFileLoader(this));
            handlers.Add(new XmlFileLoader(this));
            handlers.Add(new StoredFileLoader(DllItem.FileExtension, p => new DllItem(this, p)));
            handlers.Add(new StoredFileLoader(PdbFile.FileExtension, p => new PdbFile(this, p)));
        }

        protected virtual void OnItemsInitialized(bool isNew)
        {
        }

        protected abstract void InitializeDefaultConfigFile(ProjectConfigFile projectConfigFile, Language language);

        private void ItemsSystem_ItemSaved(object sender, ItemEventArgs e)
        {
            ItemSaved?.Invoke(this, e);
            if (e.Item == ConfigFile)
            {
                Configuration = ConfigFile.GetConfiguration();
                ConfigurationChanged?.Invoke(this, EventArgs.Empty);
            }
            if (e.Item is CodeFile codeFile && IsCompiledCodeFile(codeFile) && state.IsBuilt)
                NavigateTo(new ReadyState(NavigateTo, false));
        }

        private void NavigateTo(ProjectState newState)
        {
            state = newState;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Items

        public IEnumerable<ProjectItem> GetItems(string folderPath, bool recursive = false) => ItemsSystem.GetItems<ProjectItem>(folderPath, recursive);

        public Option<T> TryGetItem<T>(string path) where T : ProjectItem => ItemsSystem.TryGetItem<T>(path);

        /// <summary>The code file at a path that the debugger names (the build gives the documents their item paths).</summary>
        public Option<SourceFile> TryGetSourceFile(string path) => TryGetItem<CodeFile>(path).Map(f => new SourceFile(f.Path, () => f.Contents));

        public void Save(ProjectItem projectItem) => ItemsSystem.SaveItem(projectItem);

        protected void Delete(ProjectItem projectItem) => ItemsSystem.DeleteItem(projectItem);

        public void MoveItem(TxtFileItem file, string newPath) => ItemsSystem.MoveItem(file, newPath);

        public IEnumerable<CodeFile> GetCodeFiles() => ItemsSystem.Items.OfType<CodeFile>().ToList();

        public CodeFile AddCodeFile(string path, string text) => SaveNew(CreateCodeFile(path), text);

        public CodeFile AddCodeFile(string folderPath, string name, string text) => SaveNew(CreateCodeFile(folderPath, name), text);

        private CodeFile SaveNew(CodeFile file, string text)
        {
            file.ResetContent(text);
            Save(file);
            return file;
        }

        public void RemoveCodeItem(CodeFile file) => Delete(file);

        protected abstract CodeFile CreateCodeFile(string path);

        protected abstract CodeFile CreateCodeFile(string folderPath, string name);

        protected abstract bool IsCompiledCodeFile(CodeFile file);

        public IEnumerable<ProjectItem> GetContentItems() => GetItems(ContentFolderName, true);

        public ProjectItem AddContentItem(string name, Func<string, ProjectItem> itemCreatorFunc)
        {
            var item = itemCreatorFunc(PathResolver.CombinePath(ContentFolderName, name));
            Save(item);
            return item;
        }

        public void RemoveContentItem(ProjectItem item) => Delete(item);

        public void MoveContentItem(ProjectItem item, string destinationPath) => ItemsSystem.MoveItem(item, destinationPath);

        public void ImportContentItem(string localFilePath)
            => ItemsSystem.WriteItemBytes(PathResolver.CombinePath(ContentFolderName, Path.GetFileName(localFilePath)), File.ReadAllBytes(localFilePath));

        public IEnumerable<DllItem> GetLibDlls() => ItemsSystem.GetItems<DllItem>(LibFolderName, false);

        public DllItem AddLibDll(string fileSystemPath) => AddLibDll(Path.GetFileName(fileSystemPath), File.ReadAllBytes(fileSystemPath));

        public DllItem AddLibDll(string fileName, byte[] bytes)
        {
            var path = PathResolver.CombinePath(LibFolderName, fileName);
            if (!PathResolver.HasExtension(path, DllItem.FileExtension))
                throw new InvalidOperationException($"'{fileName}' is not a dll.");
            ItemsSystem.WriteItemBytes(path, bytes);
            return this.GetItem<DllItem>(path);
        }

        public void RemoveLibDll(DllItem dll) => Delete(dll);

        public IEnumerable<string> GetFolders(string folder) => ItemsSystem.GetFolders(folder);

        public string NewFolder(string path) => ItemsSystem.NewFolder(path);

        public bool FolderExists(string folder) => ItemsSystem.FolderExists(folder);

        public void ClearFolder(string folder) => ItemsSystem.ClearFolder(folder);

        public void DeleteFolder(string folder) => ItemsSystem.DeleteFolder(folder);

        public void MoveFolder(string path, string proposedParent) => ItemsSystem.MoveFolder(path, proposedParent);

        #endregion

        #region Build and output

        public abstract Task BuildAsync(CancellationToken cancellationToken = default);

        public Option<BuildOutputFiles> TryGetOutput()
        {
            // the build writes the project's own dll with its pdb and xml docs; the dlls it depends on come without a pdb
            return ItemsSystem.GetItems<PdbFile>(BinFolderName, false)
                .SelectMany(pdb => TryGetItem<DllItem>(PathResolver.ConstructPath(BinFolderName, pdb.Name, DllItem.FileExtension))
                    .Map(dll => new[] { new BuildOutputFiles(dll, pdb, TryGetItem<XmlFile>(PathResolver.ConstructPath(BinFolderName, pdb.Name, XmlFile.FileExtension)).Reduce(() => null)) })
                    .Reduce(Array.Empty<BuildOutputFiles>()))
                .SingleOptional();
        }

        protected async Task SaveOutputAsync(string assemblyName, byte[] dllBytes, byte[] pdbBytes, byte[] docsBytes)
        {
            ItemsSystem.WriteItemBytes(PathResolver.ConstructPath(BinFolderName, assemblyName, XmlFile.FileExtension), docsBytes);
            ItemsSystem.WriteItemBytes(PathResolver.ConstructPath(BinFolderName, assemblyName, DllItem.FileExtension), dllBytes);
            ItemsSystem.WriteItemBytes(PathResolver.ConstructPath(BinFolderName, assemblyName, PdbFile.FileExtension), pdbBytes);
            var output = TryGetOutput().Reduce(() => throw new InvalidOperationException("The build output was not saved."));
            await OnOutputSavedAsync(output);
            BuildCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual Task OnOutputSavedAsync(BuildOutputFiles output) => Task.CompletedTask;

        protected abstract string GetPublishSummary();

        public abstract void Run();

        public abstract void Debug(string channel, bool runAppInOwnProcess);

        public async Task PublishAsync(string repositoryId)
        {
            await BuildAsync(CancellationToken.None);
            await State.PublishAsync(async () =>
            {
                var output = TryGetOutput().Reduce(() => throw new InvalidOperationException("The project has no build output."));
                var libFiles = GetItems(BinFolderName, false).Where(i => i != output.Dll).Select(i => ShadowFileAccessor.GetItemShadowCopy(i));
                var handler = new PackageHandler();
                var packagePath = handler.CreatePackage(new PackageId(Configuration.Name, Configuration.Version ?? "1.0.0"), Configuration.Description ?? Configuration.Name,
                    GetPublishSummary(), (Configuration.Authors ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()),
                    (Configuration.Tags ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries), Configuration.IconUrl, Configuration.ProjectUrl,
                    ShadowFileAccessor.GetItemShadowCopy(output.Dll), GetPackagesList().Select(d => new PackageId(d.Metadata.Name, d.Metadata.Version)),
                    libFiles.ToList(), Array.Empty<PackageFileInfo>());
                if (!await handler.PublishPackageAsync(packagePath, repositoryId))
                    throw new InvalidOperationException($"Failed to publish '{Configuration.Name}' to '{repositoryId}'.");
            });
        }

        #endregion

        #region NuGet packages

        public Task AddPackageAsync(Dependency dependency) => NugetService.AddPackageAsync(dependency);

        public Task RemovePackageAsync(string packageName, bool clearArtifacts) => NugetService.RemovePackageAsync(packageName, clearArtifacts);

        public Dependency GetPackage(string packageName) => NugetService.GetPackage(packageName);

        public IEnumerable<Dependency> GetPackagesList() => NugetService.GetPackagesList();

        public Task RestorePackagesAsync()
        {
            return State.RestoreAsync(async () =>
            {
                var handler = new PackageHandler();
                foreach (var package in GetPackagesList().ToList())
                    await handler.InstallPackageAsync(new PackageId(package.Metadata.Name, package.Metadata.Version), this, CancellationToken.None);
            });
        }

        #endregion

        public void Delete()
        {
            OnUnloaded();
            DataStore.DeleteFolder("");
        }

        protected void OnUnloaded()
        {
            Unloaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
