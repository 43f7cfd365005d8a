using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using RalneRa.Apps;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Unity;
using Torbenex.Client;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Data.Context;
using RalneRa.ProjectSystem.Compilation;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.ProjectServices.Implementation;
using RalneRa.Runtime.Client;
using RalneRa.ProjectSystem.Items.Templating;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem
{
	public abstract class AppProjectBase : RoslynProject, IDisposable
	{
		protected ITypesGeneratorService TypeGeneratorService { get; private set; }

		protected IDataContextService DataContextService { get; private set; }

		protected IProjectAssemblyLoader AssemblyLoader { get; private set; }

		private readonly Torbenex.Client.ILicenseManager licenseManager;
		private readonly ISyncRunner syncRunner;
		private readonly ILogger logger = LogManager.GetLogger(nameof(AppProjectBase));

		protected AppProjectBase(IDataStore fileStore,  string name, ILicenseManager licenseManager, ISyncRunner syncRunner, IUnityContainer unityContainer)
			: base(fileStore, licenseManager)
		{
			Name = name;
			this.licenseManager = licenseManager;
			this.syncRunner = syncRunner;
			Container = unityContainer.CreateChildContainer();
			Container.RegisterInstance(fileStore);
		}

		protected IUnityContainer Container { get; }

		protected override void DoInitialize(List<IFileTypeHandler> handlers)
		{
			base.DoInitialize(handlers);
			this.AssemblyLoader = new ProjectAssemblyLoader(this.ReferencesCollection);
			this.DataContextService = CreateDataContextService();
			this.TypeGeneratorService = new TypesGeneratorService(this, DataStore, DataContextService, AssemblyLoader);
			handlers.Add(new ManifestFileLoader(this));
			handlers.Add(new DcxFileLoader(this, ReferencesCollection, DataContextService, this.ShadowFileAccessor, this.AssemblyLoader, Container, licenseManager));
		}

		protected override void OnItemsInitialized(bool isNew)
		{
			base.OnItemsInitialized(isNew);
			this.DataContextService.Initialize();
		}

		protected virtual IDataContextService CreateDataContextService()
		{
			return new DataContextService(Container, this, AssemblyLoader);
		}

		public ITemplateProvider TemplateProvider => GetTemplateProvider(Configuration.Language);

		public string Name { get; set; }

		protected virtual IEnumerable<TypeNameString> DefaultDataContextTypeNames => Array.Empty<TypeNameString>();

		protected override void InitializeDefaultConfigFile(ProjectConfigFile projectConfigFile, Language language)
		{
			var template = new ProjectConfigTemplate(Name, DefaultDataContextTypeNames.Select(tn => tn.ToString()).ToArray(), language);
			projectConfigFile.ResetContent(template.TransformText());
		}

		protected ITemplateProvider GetTemplateProvider(Language language)
		{			
			if (language == Language.VisualBasic)
				return new TemplateProviderVB();

			return new TemplateProviderCS();
		}

		public CodeFile AddClassFile(string folderPath, string className)
		{
			string folderNmsp = GetFolderNamespace(folderPath);
			string content = TemplateProvider.TemplateNewClass(folderNmsp, className.EscapeName());
			return AddCodeFile(folderPath, className, content);
		}

		public CodeFile AddRibbonClassFile(string folderPath, string className)
		{
			string folderNmsp = GetFolderNamespace(folderPath);
			string content = TemplateProvider.TemplateNewRibbonClass(folderNmsp, className.EscapeName());
			return AddCodeFile(folderPath, className, content);
		}
		
		public CodeFile AddComponentFile(string componentName, string relativeFolderPath = "Components")
		{
			string folderNmsp = GetFolderNamespace(relativeFolderPath);
			string content = TemplateProvider.TemplateComponentClass(folderNmsp, componentName.EscapeName());
			return AddCodeFile(relativeFolderPath, componentName, content);
		}

		public CodeFile AddSettingsFile(string componentName, string relativeFolderPath = "")
		{
			string folderNmsp = GetFolderNamespace(relativeFolderPath);
			string content = TemplateProvider.TemplateSettingsClass(folderNmsp, componentName.EscapeName());
			return AddCodeFile(relativeFolderPath, componentName, content);
		}

		public CodeFile AddContextCommandFile(string componentName, string relativeFolderPath = "Commands")
		{
			string folderNmsp = GetFolderNamespace(relativeFolderPath);
			string content = TemplateProvider.TemplateContextCommandClass(folderNmsp, componentName.EscapeName());
			return AddCodeFile(relativeFolderPath, componentName, content);
		}

		public CodeFile AddShortcutBindingFile(string componentName, string relativeFolderPath = "Shortcuts")
		{
			string folderNmsp = GetFolderNamespace(relativeFolderPath);
			string content = TemplateProvider.TemplateShortcutBindingClass(folderNmsp, componentName.EscapeName());
			return AddCodeFile(relativeFolderPath, componentName, content);
		}

		public CodeFile CreateApplicationFile()
		{
			string relativeFolderPath = "";
			string fileName = "App";
			var namespaceName = GetFolderNamespace(relativeFolderPath);
			var code = TemplateProvider.TemplateApplicationClass(namespaceName, fileName);
			return AddCodeFile(relativeFolderPath, fileName, code);
		}

		public virtual CodeFile CreateWorkbookDataContextFile(string name, string relativeFolderPath = "Data")
		{
			return CreateDataContextFile(name,
				(nsName, clsName) => {
					using var workbookContext = new WorkbookDataContext(Container.Resolve<IWorkbookAccessor>(), syncRunner, new NopWorkbookEventsSource());
					workbookContext.EnsureInitializedAsync(CancellationToken.None).Wait();
					return TemplateProvider.TemplateWorkbookDataContextClass(nsName, name, workbookContext);
				},
				new[] { "RalneRa.Data.Workbook.dll" },
				relativeFolderPath);
		}
		public virtual CodeFile CreateMondayDataContextFile(string name, string relativeFolderPath = "Data")
		{
			return CreateDataContextFile(name,
				TemplateProvider.TemplateMondayDataContextFile,
				new[] { "RalneRa.Data.Monday.dll", "PhoneNumbers.dll" },
				relativeFolderPath);
		}

		public virtual CodeFile CreateAirTableDataContextFile(string name, string relativeFolderPath = "Data")
		{
			return CreateDataContextFile(name,
				TemplateProvider.TemplateAirTableDataContextFile,
				new[] { "RalneRa.Data.AirTable.dll" },
				relativeFolderPath);
		}
		public virtual CodeFile CreateGoogleSheetsDataContextFile(string name, string relativeFolderPath = "Data")
		{
			return CreateDataContextFile(name,
				TemplateProvider.TemplateGoogleSheetsDataContextFile,
				new[] { "RalneRa.Data.GoogleSheets.dll" },
				relativeFolderPath);
		}

		public virtual CodeFile CreateCsvDataContextFile(string name, string relativeFolderPath = "Data")
		{
			return CreateDataContextFile(name,
				TemplateProvider.TemplateCSVDataContextClass,
				new[] { "RalneRa.Data.Csv.dll", "CSVHelper.dll", "Microsoft.Bcl.AsyncInterfaces.dll" },
				relativeFolderPath);
		}

		public virtual CodeFile CreateDataContextFile(string name, Func<string, string, string> templateFunc, IEnumerable<string> requiredReferences, string relativeFolderPath = "Data")
		{
			if (requiredReferences.Any(r => !Configuration.References.Contains(r)))
			{
				ConfigFile.UpdateConfiguration(c =>
				{
					foreach (string r in requiredReferences)
					{
						c.References.Add(r);
					}
				});
			}

			string namespaceName = GetFolderNamespace(relativeFolderPath);

			string code = templateFunc(namespaceName, name);
			string filePath = PathResolver.ConstructPath(relativeFolderPath, name, "dcx");
			var workbookSource = this.TryGetItem<DcxFileItem>(filePath)
				.Reduce(() =>
					new DcxFileItem(this, ReferencesCollection, ShadowFileAccessor, AssemblyLoader, Container, licenseManager, DataStore, filePath));

			workbookSource.ResetContent(code);
			Save(workbookSource);
			return workbookSource;
		}

		public CodeFile CreateExcelFunctionsFile(string excelFunctionName, string folderPath = "")
		{
			string folderNmsp = GetFolderNamespace(folderPath);
			string content = TemplateProvider.TemplateFunctionsClass(folderNmsp, excelFunctionName.EscapeName());
			return AddCodeFile(folderPath, excelFunctionName, content);
		}

		public string GetFolderNamespace(string folderPath)
		{
			return PathResolver.GetPathSegments(folderPath)
				.Select(ps => ps.EscapeNamespaceName())
				.Aggregate(Configuration.Name.EscapeNamespaceName(), (acc, seg) => acc + "." + seg);
		}
		private ManifestFile GetManifestFile()
		{
			return TryGetManifestFile().Reduce(() => throw new FileNotFoundException("Manifest file not found!"));
		}
		private Option<ManifestFile> TryGetManifestFile()
		{
			return ItemsSystem.GetItems<ManifestFile>(BinFolderName, false).SingleOptional();
		}

		public override async Task BuildAsync(CancellationToken cancellationToken = default)
		{
			await TypeGeneratorService.GetContextStrongTypesAsync(cancellationToken);
			await base.BuildAsync(cancellationToken);
		}

		protected override async Task OnOutputSavedAsync(BuildOutputFiles output)
		{
			await base.OnOutputSavedAsync(output);

			var manifest = CreateManifest(output.Dll);
			string manifestPath = PathResolver.CombinePath(BinFolderName, "application.manifest");
			var manifestFile = new ManifestFile(this, manifestPath, manifest);
			ItemsSystem.SaveItem(manifestFile);
			OnManifestCreated(manifestFile);
		}

		protected virtual void OnManifestCreated(ManifestFile manifestFile)
		{
		}

		protected override string GetPublishSummary()
		{
			return GetManifestFile().Manifest.GetSummary();
		}

		private ApplicationManifest CreateManifest(DllItem mainDll)
		{
			var references = ReferencesCollection.GetReferences(false, true, false, true, true, false);

			references.ForEach(x => _ = Assembly.LoadFrom(x.AbsolutePath));
			
			var assemblyToFinalize = AssemblyLoader.GetAssembly(mainDll);
			var entries = new List<FunctionManifestEntry>();

			var contextMenuCommandTypes = assemblyToFinalize.ExportedTypes
				.Where(t => typeof(ContextMenuCommand).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic)
				.Select(t => t.Name);
			
			assemblyToFinalize.ExportedTypes.Select(t => new { type = t, method = t.GetMethods() })
				.ForEach(x =>
				{
					foreach (var method in x.method)
					{
						var excelFunctionAttribute = method.GetCustomAttribute<ExcelFunctionAttribute>();

						if (excelFunctionAttribute == null)
							continue;
						
						var parameters = method.GetParameters();
						
						excelFunctionAttribute.Name = excelFunctionAttribute.Name ?? method.Name;
						
						FunctionKind functionKind = FunctionKind.Sync;
						if (typeof(IValueStream).IsAssignableFrom(method.ReturnType))
						{
							functionKind = FunctionKind.Observable;
						}
						else if (method.ReturnType.IsGenericType &&
						         method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>))
						{
							functionKind = FunctionKind.Async;
						}
						
						bool cancellableExcelFunction = parameters.LastOrDefault()?.ParameterType == typeof(CancellationToken);							
						
						entries.Add(
							new FunctionManifestEntry(
								excelFunctionAttribute.Name,
								excelFunctionAttribute.Description,
								method.DeclaringType.FullName,
								method.Name,
								functionKind,
								excelFunctionAttribute.IsVolatile,
								(cancellableExcelFunction ? parameters.Take(parameters.Length - 1) : parameters)
									.Select(p =>
									{
										var excelArgumentAttribute = p.GetCustomAttribute<ExcelArgumentAttribute>() ?? new ExcelArgumentAttribute();
										excelArgumentAttribute.Name = excelArgumentAttribute.Name ?? p.Name;
										return new ArgumentManifestEntry(
											p.IsOptional ? "[" + excelArgumentAttribute.Name + "]" : excelArgumentAttribute.Name,
											excelArgumentAttribute.Description + GetEnumDescriptionSuffix(p.ParameterType),
											GetParameterType(p.ParameterType),
											p.HasDefaultValue,
											p.HasDefaultValue ? p.DefaultValue : null);
									}), cancellableExcelFunction)
							);
					}
				});
			
			var allProjectFiles = DataStore.GetFilesRecursive(BinFolderName).Where(f => PathResolver.HasExtension(f, "dll"))
					.Select(f => new FileRecord(PathResolver.GetRelativePath(f, BinFolderName), DataStore.ReadAsBytes(f).ComputeHash()))
					.ToList();
			var filesCollection = new FileRecordsCollection(allProjectFiles);

			string mainDllName = mainDll.NameWithExtension;
			return new ApplicationManifest(
				Configuration.Name,
				mainDllName,
				entries,
				contextMenuCommandTypes,
				filesCollection,
				typeof(Option<>).Assembly.GetName().Version.ToString());
		}
		private static Type GetParameterType(Type t)
		{
			if (t.IsArray)
				return GetParameterTypeSingle(t.GetElementType()).MakeArrayType(t.GetArrayRank());
			return GetParameterTypeSingle(t);
		}

		private static Type GetParameterTypeSingle(Type t)
		{
			if (t.IsNullable())
				return t.FromNullable().IsEnum ? t.FromNullable().GetEnumUnderlyingType().ToNullable() : t;
			return t.IsEnum ? t.GetEnumUnderlyingType() : t;
		}

		private string GetEnumDescriptionSuffix(Type t)
		{
			if (t.IsArray)
			{
				var elementType = t.GetElementType();
				if (elementType.IsEnum)
				{
					string enumDescription = GetEnumDescriptionSingle(elementType);
					if(!string.IsNullOrEmpty(enumDescription))
						return $" An array of values of type {elementType.Name}.{Environment.NewLine} {enumDescription}";

					return $" An array of values of type {elementType.Name}.";
				}

				return string.Empty;
			}

			return GetEnumDescriptionSingle(t);
		}

		private string? GetEnumDescriptionSingle(Type t)
		{
			if (t.IsEnum)
			{
				var values = Enum.GetValues(t).OfType<object>();
				var underlyingType = Enum.GetUnderlyingType(t);
				var descriptionLines = values.Select(v => $"{Environment.NewLine}{Convert.ChangeType(v, underlyingType)} - {v}");

				return string.Join("", descriptionLines);
			}

			return null;
		}

		public virtual void Dispose()
		{
			OnUnloaded();
			DataContextService.Dispose();
		}
	}
}
