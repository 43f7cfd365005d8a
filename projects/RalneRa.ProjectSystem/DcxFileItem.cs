using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Data.Context;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Tools;
using Torbenex;
using Torbenex.Client;
using Unity;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// A data-context file: C# code of a data context class, edited as a C# script over the project's data context. Saving it compiles
    /// the class into a dll in the project's lib folder and names the class in project.config's data context types, where the project's
    /// code, the IDE and the app find it.
    /// </summary>
    public class DcxFileItem : CSScriptBase
    {
        public const string FileExtension = "dcx";

        private readonly IReferencesCollection referencesCollection;
        private readonly IShadowFileAccessor shadowFileAccessor;
        private readonly IProjectAssemblyLoader assemblyLoader;
        private readonly IUnityContainer unityContainer;
        private readonly ILicenseManager licenseManager;
        private readonly IDataStore dataStore;

        public DcxFileItem(IProject project, IReferencesCollection referencesCollection, IShadowFileAccessor shadowFileAccessor, IProjectAssemblyLoader assemblyLoader,
            IUnityContainer unityContainer, ILicenseManager licenseManager, IDataStore dataStore, string path)
            : base(project, referencesCollection, new DataContextService(unityContainer, project, assemblyLoader), shadowFileAccessor, assemblyLoader, unityContainer, licenseManager, path)
        {
            this.referencesCollection = referencesCollection;
            this.shadowFileAccessor = shadowFileAccessor;
            this.assemblyLoader = assemblyLoader;
            this.unityContainer = unityContainer;
            this.licenseManager = licenseManager;
            this.dataStore = dataStore;
        }

        protected override Feature RequiredFeature => Features.DotNetDevelopment;

        protected override TablesFilter GetDefaultTableFilter() => TablesFilter.AllowAll;

        public override string ConnectionName => "Data context";

        public override string GetFileExtension() => FileExtension;

        public override string GetFileNameTemplate() => $"DataContext{{0}}.{FileExtension}";

        public override string TopNRowsCommand(string tableName, int rowsToTake) => $"{tableName}.Take({rowsToTake})";

        protected override object GetGlobals() => new object();

        protected override Task<IEnumerable<CatalogItemBase>> LoadCatalogAsync(CancellationToken cancellationToken)
            => Task.FromResult<IEnumerable<CatalogItemBase>>(GetContextItems());

        protected override InteractiveScript CreateDuplicate()
            => new DcxFileItem(Project, referencesCollection, shadowFileAccessor, assemblyLoader, unityContainer, licenseManager, dataStore, null);

        private string AssemblyNamePrefix => $"{Project.Configuration.Name.EscapeNamespaceName()}.{Name.EscapeName()}.";

        protected internal override void OnSaved()
        {
            base.OnSaved();
            GenerateDataContext();
        }

        private void GenerateDataContext()
        {
            var assemblyName = AssemblyNamePrefix + Guid.NewGuid().ToString("n").Substring(0, 9);
            var compilation = CSharpCompilation.Create(assemblyName, new[] { CSharpSyntaxTree.ParseText(Contents, path: Path) },
                referencesCollection.GetReferences(true, true, true, true, true, false).Select(r => r.ToMetadataReference()),
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary).WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default));
            using var dllStream = new MemoryStream();
            var result = compilation.Emit(dllStream);
            Errors = result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d =>
            {
                var span = d.Location.GetLineSpan();
                return new CodeFileErrorInfo(span.StartLinePosition.Line, span.StartLinePosition.Character, true, d.GetMessage(), this);
            }).ToList();
            if (!result.Success)
                throw new DocumentProcessingException(Errors);

            var contextTypes = GetTypes(compilation.Assembly.GlobalNamespace)
                .Where(t => !t.IsAbstract && t.AllInterfaces.Any(i => i.ToDisplayString() == typeof(IDataContext).FullName))
                .Select(t => $"{t.ToDisplayString()}, {assemblyName}")
                .ToList();
            Project.GetLibDlls().Where(d => d.Name.StartsWith(AssemblyNamePrefix)).ToList().ForEach(Project.RemoveLibDll);
            Project.AddLibDll(assemblyName + ".dll", dllStream.ToArray());
            Project.ConfigFile.UpdateConfiguration(c =>
            {
                c.DataContextTypes.RemoveWhere(t => new TypeNameString(t).AssemblyName.StartsWith(AssemblyNamePrefix));
                contextTypes.ForEach(t => c.DataContextTypes.Add(t));
            });
        }

        private static IEnumerable<INamedTypeSymbol> GetTypes(INamespaceSymbol ns)
            => ns.GetTypeMembers().Concat(ns.GetNamespaceMembers().SelectMany(GetTypes));
    }

    internal class DcxFileLoader : IFileTypeHandler
    {
        private readonly IProject project;
        private readonly IReferencesCollection referencesCollection;
        private readonly IShadowFileAccessor shadowFileAccessor;
        private readonly IProjectAssemblyLoader assemblyLoader;
        private readonly IUnityContainer unityContainer;
        private readonly ILicenseManager licenseManager;

        public DcxFileLoader(IProject project, IReferencesCollection referencesCollection, IDataContextService dataContextService, IShadowFileAccessor shadowFileAccessor,
            IProjectAssemblyLoader assemblyLoader, IUnityContainer unityContainer, ILicenseManager licenseManager)
        {
            this.project = project;
            this.referencesCollection = referencesCollection;
            this.shadowFileAccessor = shadowFileAccessor;
            this.assemblyLoader = assemblyLoader;
            this.unityContainer = unityContainer;
            this.licenseManager = licenseManager;
        }

        public bool IsApplicable(string path, IDataStore store) => store.PathResolver.HasExtension(path, DcxFileItem.FileExtension);

        public ProjectItem Load(string path, IDataStore store)
        {
            var item = new DcxFileItem(project, referencesCollection, shadowFileAccessor, assemblyLoader, unityContainer, licenseManager, store, path);
            item.ResetContent(store.ReadAsString(path));
            return item;
        }

        public void Save(ProjectItem item, IDataStore store) => store.Save(item.Path, ((DcxFileItem)item).Contents);

        public void Refresh(ProjectItem item, IDataStore store) => ((DcxFileItem)item).ResetContent(store.ReadAsString(item.Path));
    }
}
