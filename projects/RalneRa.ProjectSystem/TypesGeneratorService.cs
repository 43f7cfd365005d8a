using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.ProjectSystem.Items.Templating;
using RalneRa.ProjectSystem.Tools;
using RalneRa.ProjectSystem.TypeGeneration;
using Unity;

namespace RalneRa.ProjectSystem.ProjectServices
{
    /// <summary>
    /// Compiles typed accessors for the tables of the project's data context, and a globals class (see <see cref="GlobalsBase"/>)
    /// that exposes them, for the C# scripts. The assembly goes into the project's lib folder, where the scripts and the build reference it.
    /// </summary>
    public class TypesGeneratorService : ITypesGeneratorService
    {
        private const string TypesNamespace = "RalneRa.Generated";
        private readonly IProject project;
        private readonly IDataContextService dataContextService;
        private readonly IProjectAssemblyLoader assemblyLoader;
        private IDataContext typesContext;
        private ContextStrongTypes types;

        public TypesGeneratorService(IProject project, IDataStore dataStore, IDataContextService dataContextService, IProjectAssemblyLoader assemblyLoader)
        {
            this.project = project;
            this.dataContextService = dataContextService;
            this.assemblyLoader = assemblyLoader;
            dataContextService.SchemaChanged += (s, e) => typesContext = null;
        }

        public async Task<ContextStrongTypes> GetContextStrongTypesAsync(CancellationToken cancellationToken)
        {
            var context = await dataContextService.GetDataContextAsync(cancellationToken);
            if (context != typesContext)
            {
                types = Generate(context);
                typesContext = context;
            }
            return types;
        }

        private ContextStrongTypes Generate(IDataContext context)
        {
            var templateProvider = new TemplateProviderCS();
            var tables = context.Tables.Select(t => (table: t, name: t.Name.EscapeName())).ToList();
            var globals = $@"namespace {TypesNamespace}
{{
    public class Globals : RalneRa.ProjectSystem.TypeGeneration.GlobalsBase
    {{
        public Globals(RalneRa.Data.IDataContext context, Unity.IUnityContainer container) : base(context, container)
        {{
            var navigator = new RalneRa.Data.RelationshipNavigator(context);{string.Concat(tables.Select(t => $@"
            {t.name} = new {t.name}Table(RalneRa.Data.IDataContextExtensions.GetTable(context, ""{t.table.Name}""), navigator);"))}
        }}
{string.Concat(tables.Select(t => $@"
        public {t.name}Table {t.name} {{ get; }}"))}
    }}
}}";
            var sources = tables.Select(t => templateProvider.TemplateTableAccessorClass(t.table, TypesNamespace)).Append(globals);
            var references = new[] { typeof(object), typeof(Enumerable), typeof(IDataContext), typeof(GlobalsBase), typeof(IUnityContainer) }
                .Select(t => AssemblyHelper.GetReference(t.Assembly.Location))
                .Concat(AssemblyHelper.TryGetReference("netstandard.dll").Map(r => new[] { r }).Reduce(Array.Empty<PortableExecutableReference>()));
            var prefix = $"{project.Configuration.Name.EscapeName()}.Types.";
            var compilation = CSharpCompilation.Create(prefix + Guid.NewGuid().ToString("n"),
                sources.Select(s => CSharpSyntaxTree.ParseText(s)), references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
            using var stream = new MemoryStream();
            var result = compilation.Emit(stream);
            if (!result.Success)
                throw new InvalidOperationException("Failed to generate the data context types: " + string.Join(Environment.NewLine, result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error)));
            project.GetLibDlls().Where(d => d.Name.StartsWith(prefix)).ToList().ForEach(project.RemoveLibDll);
            var assembly = assemblyLoader.GetAssembly(project.AddLibDll(compilation.AssemblyName + ".dll", stream.ToArray()));
            return new ContextStrongTypes(assembly.GetType(TypesNamespace + ".Globals"),
                tables.ToDictionary(t => t.table.Name, t => assembly.GetType($"{TypesNamespace}.{t.name}Table")));
        }
    }
}
