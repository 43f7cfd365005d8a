/*
 * Compiles a C# or Visual Basic project in memory with Roslyn and stores the result.
 * Initialization builds one ReferencesCollection, hands it to the Roslyn workspace, then registers
 * C# and VB file loaders. BuildAsync syncs the project items into the workspace, emits dll, pdb
 * and XML docs with embedded sources and content resources, and attaches in-source errors to their
 * code files. On success it copies dependency dlls into the bin folder before saving the output;
 * on failure it throws DocumentProcessingException carrying the collected errors. The configured
 * language decides which code file type is created and counted as compiled.
 */
using Torbenex.Client;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using NLog;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem.ProjectServices
{
    /// <summary>
    /// Defines a project which is compiled to .NET assembly (csc, vbc)
    /// </summary>
    public abstract class RoslynProject : Implementation.ProjectBase
    {
        /// <summary>
        /// Used both to encode source text for embedding and to write the config file resource.
        /// </summary>
        static readonly Encoding encoding = Encoding.UTF8;
        static NLog.ILogger logger = LogManager.GetLogger("RoslynProject");
        private readonly ILicenseManager licenseManager;


        protected IRoslynWorkspace RoslynWorkspace { get; private set; }

        protected ReferencesCollection ReferencesCollection { get; private set; }

        public RoslynProject(IDataStore dataStore, ILicenseManager licenseManager) : base(dataStore, licenseManager)
        {
            this.licenseManager = licenseManager;
        }


        /// <summary>
        /// Base initialization runs first. The workspace then shares this same ReferencesCollection
        /// instance, so both work from one reference set and one ReferencesChanged event.
        /// </summary>
        protected override void DoInitialize(List<IFileTypeHandler> handlers)
        {
            base.DoInitialize(handlers);
            this.ReferencesCollection = new ReferencesCollection(this, NugetService, ShadowFileAccessor);
            RoslynWorkspace = new RoslynWorkspaceQS(this, ShadowFileAccessor, ReferencesCollection);


            handlers.Add(new CsFileLoader(this, RoslynWorkspace, licenseManager, BreakpointsStore));
            handlers.Add(new VbFileLoader(this, RoslynWorkspace, licenseManager, BreakpointsStore));
        }

        public override async Task BuildAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            await State.BuildAsync(async () =>
            {
                try
                {
                    //synchronize file contents to workspace
                    foreach (var pi in GetItems("", true))
                    {
                        await pi.PrepareForProjectBuildAsync();
                    }

                    var roslynProject = RoslynWorkspace.RoslynProject;

                    // Appends the first 9 hex characters of a new GUID, giving for example
                    // "MyApp.3f2a9c1b0", so every build gets a different assembly name.
                    roslynProject = roslynProject.WithAssemblyName($"{Configuration.Name}.{Guid.NewGuid().ToString("n").Substring(0, 9)}");
                    var prs = PathResolver;
                    logger.Info("Starting build...");

                    roslynProject.MetadataReferences.ForEach(mr => logger.Trace($"Using metadata reference: {mr.Display}"));

                    using (var dllStream = new MemoryStream())
                    using (var pdbStream = new MemoryStream())
                    using (var docsStream = new MemoryStream())
                    {
                        // Lazy query: the texts are produced while Emit runs, blocking on each
                        // document's text. Text is re-encoded as UTF-8 with canBeEmbedded set so
                        // the pdb can carry the full source.
                        IEnumerable<EmbeddedText> embeddedTexts = roslynProject.Documents.Select(f =>
                        {
                            var contents = f.GetTextAsync().Result.ToString();
                            var contentBytes = encoding.GetBytes(contents);
                            return EmbeddedText.FromSource(f.FilePath,
                                    Microsoft.CodeAnalysis.Text.SourceText.From(
                                        contentBytes, contentBytes.Length, encoding, canBeEmbedded: true));
                        });


                        // Roslyn projects are immutable, so each WithFilePath returns a new
                        // project that must be reassigned for the next iteration and for the emit
                        // below.
                        foreach (var d in roslynProject.Documents)
                        {
                            roslynProject = roslynProject.GetDocument(d.Id).WithFilePath(d.FilePath).Project;
                        }

                        // Each content item becomes a public manifest resource named after its
                        // item, and the config file is added under its path. The stream factories
                        // read bytes only when the compiler asks for them.
                        var resources = GetContentItems().Select(item =>
                        {
                            return new ResourceDescription(prs.GetName(item.Path), () => new MemoryStream(ItemsSystem.GetItemStoredBytes(item)), true);
                        }).Union(new[] {new ResourceDescription(ConfigFile.Path, () => ConfigFile.Contents.ToStream(encoding), true)});

                        var compilationResult = (await roslynProject.GetCompilationAsync(cancellationToken))
                             .Emit(dllStream, pdbStream, docsStream, manifestResources: resources, embeddedTexts: embeddedTexts);

                        var errors = new List<CodeFileErrorInfo>();

                        // Only diagnostics located in source are mapped to a code file, with
                        // zero-based line and column taken from GetLineSpan. Errors are collected,
                        // while warnings are logged unless suppressed. Diagnostics outside source
                        // are only logged, and suppression is not checked for them.
                        foreach (var diagnostic in compilationResult.Diagnostics)
                        {
                            
                            if (diagnostic.Location.IsInSource)
                            {
                                var errorDoc = roslynProject.GetDocument(diagnostic.Location.SourceTree);
                                var errorFile = RoslynWorkspace.GetItem(errorDoc);
                                var span = diagnostic.Location.GetLineSpan();
                                var errorInfo = new CodeFileErrorInfo(span.StartLinePosition.Line, span.StartLinePosition.Character, true, diagnostic.GetMessage(),
                                    errorFile);

                                if (diagnostic.Severity == DiagnosticSeverity.Error)
                                {
                                    logger.Error(errorInfo.GetFormattedMessage(), errorInfo);
                                    errors.Add(errorInfo);
                                }

                                if (diagnostic.Severity == DiagnosticSeverity.Warning && !diagnostic.IsSuppressed)
                                {
                                    logger.Warn(errorInfo.GetFormattedMessage(), errorInfo);
                                }
                            }
                            else
                            {
                                if (diagnostic.Severity == DiagnosticSeverity.Error)
                                    logger.Error(diagnostic.GetMessage());
                                if (diagnostic.Severity == DiagnosticSeverity.Warning)
                                    logger.Warn(diagnostic.GetMessage());
                            }

                        }

                        // Each file that has errors gets its group assigned to Errors. Files
                        // without errors in this build are not updated here.
                        errors.GroupBy(err => err.CodeFile).ForEach(g => g.Key.Errors = g);

                        // Nothing is saved when emit fails. Dependency dlls are copied before the
                        // output is saved.
                        if (compilationResult.Success)
                        {
                            var result = new CompilationResult(roslynProject, dllStream.ToArray(), pdbStream.ToArray(), docsStream.ToArray());
                            logger.Info("Saving assembly...");
                            SaveDependencyDlls();
                            await SaveOutputAsync(result.Project.AssemblyName, result.DllBytes, result.PdbBytes, result.DocsBytes);
                            logger.Info("Build complete!");
                        }
                        else
                        {
                            throw new DocumentProcessingException(errors);
                        }
                    }
                }
                catch (DocumentProcessingException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    throw;
                }
            });
        }

        /// <summary>
        /// Copy newest dependcy dlls to ./bin (userVisibleOutputPath) folder of the project
        /// </summary>
        private void SaveDependencyDlls()
        {
            // The flags select RalneRa, local, NuGet and project lib references and leave out
            // framework and project output. Dlls sharing a file name collapse to the most recently
            // written one: if Foo.dll comes from both a package and lib, whichever has the later
            // LastWriteTime is kept. Native references are appended afterwards.
            var files = ReferencesCollection.GetReferences(true, true, false, true, true, false)
                .OfType<DllReference>() // we need native refs separately
                .GroupBy(f => Path.GetFileName(f.AbsolutePath))
                .Select(g => g.OrderByDescending(f => new FileInfo(f.AbsolutePath).LastWriteTime).First())
                .Union(ReferencesCollection.GetNativeReferences());

            // Existing bin items are keyed by path relative to the bin folder, ignoring case.
            // restFiles starts with all of them and ends holding those that no current reference
            // matched.
            Dictionary<string, ProjectItem> existingFiles = ItemsSystem.GetItems<ProjectItem>(BinFolderName, true).ToDictionary(d => PathResolver.GetRelativePath(d.Path, BinFolderName), d => d, StringComparer.OrdinalIgnoreCase);
            var restFiles = existingFiles.Keys.ToHashSet();

            foreach (var f in files)
            {
                var saveNew = true;
                if (existingFiles.TryGetValue(f.RelativePath, out var item))
                {
                    // An existing copy is rewritten only if the stored item is older than the
                    // source file; a reference with no existing item is always written.
                    saveNew = DataStore.GetLastChangedTime(item.Path) < new FileInfo(f.AbsolutePath).LastWriteTime;
                    restFiles.Remove(f.RelativePath);
                }

                if (saveNew)
                    ItemsSystem.WriteItemBytes(
                        PathResolver.CombinePath(BinFolderName, f.RelativePath),
                        System.IO.File.ReadAllBytes(f.AbsolutePath));
            }

            //deletes dlls no longer needed
            restFiles.ForEach(x => Delete(existingFiles[x]));
        }





        /// <summary>
        /// Visual Basic creates a VbFileItem; any other language falls back to C#.
        /// </summary>
        protected override CodeFile CreateCodeFile(string path)
        {
            if (Configuration.Language == Apps.Language.VisualBasic)
                return new VbFileItem(this, RoslynWorkspace, path, licenseManager, BreakpointsStore);
            return new CsFileItem(this, RoslynWorkspace, path, licenseManager, BreakpointsStore);
        }

        /// <summary>
        /// Builds the path from folder and name with a vb or cs extension matching the configured
        /// language.
        /// </summary>
        protected override CodeFile CreateCodeFile(string folderPath, string name)
        {
            if (Configuration.Language == Apps.Language.VisualBasic)
                return new VbFileItem(this, RoslynWorkspace, PathResolver.ConstructPath(folderPath, name, "vb"), licenseManager, BreakpointsStore);
            else
                return new CsFileItem(this, RoslynWorkspace, PathResolver.ConstructPath(folderPath, name, "cs"), licenseManager, BreakpointsStore);
        }

        /// <summary>
        /// Only files of the configured language count as compiled, so a CsFileItem in a Visual
        /// Basic project returns false.
        /// </summary>
        protected override bool IsCompiledCodeFile(CodeFile file)
        {
            if (Configuration.Language == Apps.Language.VisualBasic)
                return file is VbFileItem;
            else
                return file is CsFileItem;
        }
    }
}
