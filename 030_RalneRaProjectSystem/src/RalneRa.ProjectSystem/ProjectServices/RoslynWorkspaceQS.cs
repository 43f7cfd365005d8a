/*
 * Keeps a Roslyn AdhocWorkspace whose single project mirrors the code files and references of an
 * IProject, and keeps the two in step in both directions. Project events (item added, deleted,
 * moved, modified) are turned into immutable Roslyn project edits and applied to the workspace.
 * ModifyProject goes the other way: a caller's Roslyn edit is applied, and the resulting documents
 * are written back to project items. The itemDocumentIds map is the shared link between items and
 * document ids. The isApplying flag stops the write-back from triggering the event handlers again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DiffMatchPatch;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.VisualBasic;
using NLog;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem.Compilation;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem.ProjectServices
{
    internal class RoslynWorkspaceQS : IRoslynWorkspace
    {
        private readonly IShadowFileAccessor shadowFileAccessor;
        private readonly IProject qsProject;
        private readonly IReferencesCollection references;
        /// <summary>
        /// Built on first access; event subscriptions are attached inside its factory, so nothing
        /// is tracked until the workspace is first read.
        /// </summary>
        private Lazy<Workspace> workspaceLazy;
        /// <summary>
        /// True only while SyncRoslynToItems writes Roslyn state into project items, so the item
        /// events it raises are ignored.
        /// </summary>
        private bool isApplying;
        private readonly Dictionary<RoslynCodeFile, DocumentId> itemDocumentIds = new Dictionary<RoslynCodeFile, DocumentId>();

        private static readonly Encoding encoding = Encoding.UTF8;
        private static readonly NLog.ILogger logger = NLog.LogManager.GetLogger("RoslynWorkspaceQS");

        public RoslynWorkspaceQS(IProject projectFileSystem, IShadowFileAccessor shadowFileAccessor, IReferencesCollection references)
        {
            this.references = references;
            this.qsProject = projectFileSystem;
            this.shadowFileAccessor = shadowFileAccessor;

            ResetRoslynProject();
        }

        /// <summary>
        /// Creates a fresh workspace holding one project named after the configuration, using the
        /// language's compilation and parse options and the current references; two compiler
        /// diagnostics are suppressed.
        /// </summary>
        public Project CreateBlankRoslynProject()
        {
            var workspace = new AdhocWorkspace();
            var compilationProvider = GetCompilationProvider(qsProject.Configuration.Language);
            
            return workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(DateTime.Now.ToUniversalTime()), qsProject.Configuration.Name, qsProject.Configuration.Name, compilationProvider.Language, string.Empty, null, 
                compilationProvider.GetCompilationOptions().WithSpecificDiagnosticOptions(new Dictionary<string, ReportDiagnostic>()
                {
                    {"CS1701", ReportDiagnostic.Suppress },
                    {"CS1702", ReportDiagnostic.Suppress },
                }),
                compilationProvider.GetParseOptions(), null, null, GetReferences(qsProject.Configuration)
                ));
        }

        /// <summary>
        /// Only replaces the lazy factory; the old workspace is dropped, and the new one is built
        /// and subscribed on its first read.
        /// </summary>
        private void ResetRoslynProject()
        {
            this.workspaceLazy = new Lazy<Workspace>(() =>
            {
                // Subscribed on every build, which is why ConfigurationChanged unsubscribes before
                // resetting, to avoid duplicate handlers.
                qsProject.ConfigurationChanged += ConfigurationChanged;
                itemDocumentIds.Clear();
                var roslynProject = CreateBlankRoslynProject();
                var workspace = roslynProject.Solution.Workspace;

                // Each AddDocumentForItem returns a new immutable Project, so the result is
                // carried into the next call; nothing reaches the workspace until TryApplyChanges
                // below.
                qsProject.GetCodeFiles().OfType<RoslynCodeFile>().ForEach(it =>
                {
                    roslynProject = AddDocumentForItem(it, roslynProject);
                });

                if (!workspace.TryApplyChanges(roslynProject.Solution))
                {
                    throw new Exception();
                }

                qsProject.ItemAdded += ItemAdded;
                qsProject.ItemDeleted += ItemDeleted;
                qsProject.ItemMoved += ItemMoved;
                qsProject.ItemModified += ItemModified;


                return workspace;
            });
        }

        private void ItemAdded(object sender, ItemEventArgs e)
        {
            // Events raised by SyncRoslynToItems are skipped, because the workspace already holds
            // those changes.
            if (isApplying) return;

            if (e.Item is RoslynCodeFile roslynItem)
            {
                ApplyProject(AddDocumentForItem(roslynItem, this.RoslynProject));
            }
            else if (e.Item is DllItem dllItem)
            {
                // DLL items only change the reference list, so all metadata references are rebuilt
                // from the configuration instead of edited one by one.
                ModifyProject(proj => proj.WithMetadataReferences(GetReferences(qsProject.Configuration)));
            }
        }

        private void ItemDeleted(object sender, ItemEventArgs e)
        {
            if (isApplying) return;

            if (e.Item is RoslynCodeFile roslynItem)
            {
                ApplyProject(RemoveDocumentForItem(roslynItem));
            }
            else if (e.Item is DllItem dllItem)
            {
                ModifyProject(proj => proj.WithMetadataReferences(GetReferences(qsProject.Configuration)));
            }
        }

        private void ItemMoved(object sender, ItemEventArgs e)
        {
            if (isApplying) return;

            if (e.Item is RoslynCodeFile roslynItem)
            {
                ApplyProject(UpdateDocumentPathFromItem(roslynItem));
            }
            else if (e.Item is DllItem dllItem)
            {
                ModifyProject(proj => proj.WithMetadataReferences(GetReferences(qsProject.Configuration)));
            }
        }

        private void ItemModified(object sender, ItemModifiedEventArgs e)
        {
            if (isApplying) return;

            if (e.Item is RoslynCodeFile roslynItem)
            {
                // Only content changes are mirrored; other property changes leave the document
                // untouched.
                if (e.PropertyName == nameof(roslynItem.Contents))
                {
                    ApplyProject(UpdateDocumentContentsFromItem(roslynItem));
                }
            }
        }

        /// <summary>
        /// Detaches every handler, rebuilds the workspace for the new configuration and
        /// resubscribes; any failure is logged rather than thrown to the event source.
        /// </summary>
        private void ConfigurationChanged(object sender, EventArgs e)
        {
            try
            {
                qsProject.ItemAdded -= ItemAdded;
                qsProject.ItemDeleted -= ItemDeleted;
                qsProject.ItemMoved -= ItemMoved;
                qsProject.ItemModified -= ItemModified;

                qsProject.ConfigurationChanged -= ConfigurationChanged;

                ResetRoslynProject();
                // Reading Value forces the rebuild now, so the handlers are attached again at once
                // instead of on the next access.
                workspaceLazy.Value.ToString();
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "Failed to load project configuration");
            }
        }

        private ICompilationProvider GetCompilationProvider(Language language)
        {
            if (language == Language.VisualBasic)
            {
                return new CompilationProviderVB();
            }
            else
            {
                return new CompilationProviderCS();
            }
        }

        private IEnumerable<MetadataReference> GetReferences(ProjectConfiguration configuration)
        {
            // For Visual Basic, Microsoft.VisualBasic.dll is added when it can be resolved, or
            // nothing if it cannot; C# starts with no extra reference.
            var initial = configuration.Language == Language.VisualBasic ?
                AssemblyHelper.TryGetReference("Microsoft.VisualBasic.dll").Map(r => new MetadataReference[] { r }).Reduce(Array.Empty<MetadataReference>()) :
                Array.Empty<PortableExecutableReference>();

            // Union drops duplicates, so a reference already returned by the collection is not
            // added twice.
            return initial.Union(references.GetReferences(true, true, true, true, true, false).Select(r => r.ToMetadataReference()));
        }

        /// <summary>
        /// Reading this builds the workspace on first use; Single throws if the solution does not
        /// hold exactly one project.
        /// </summary>
        public Project RoslynProject => workspaceLazy.Value.CurrentSolution.Projects.Single();

        private Project AddDocumentForItem(RoslynCodeFile it, Project roslynProject)
        {
            var path = it.Path;
            var filename = qsProject.PathResolver.GetName(it.Path);
            // The document's folder is the item's parent path and its file path is the item path,
            // which later lets SyncRoslynToItems detect moves by comparing FilePath.
            var newDoc = roslynProject.AddDocument(filename, SourceText.From(it.Contents, encoding, SourceHashAlgorithm.Sha1), new[] { this.qsProject.PathResolver.GetParent(it.Path) }, path);
            itemDocumentIds[it] = newDoc.Id;
            return newDoc.Project;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an item that was never tracked.
        /// </summary>
        private Project RemoveDocumentForItem(RoslynCodeFile it)
        {
            var existing = itemDocumentIds[it];
            itemDocumentIds.Remove(it);
            return this.RoslynProject.RemoveDocument(existing);
        }
        private Project UpdateDocumentPathFromItem(RoslynCodeFile it)
        {
            var existing = itemDocumentIds[it];
            return this.RoslynProject.GetDocument(existing)
                .WithFilePath(it.Path)
                .WithFolders(new[] { qsProject.PathResolver.GetParent(it.Path) })
                .WithName(it.NameWithExtension)
                .Project;
        }
        private Project UpdateDocumentContentsFromItem(RoslynCodeFile it)
        {
            var existing = itemDocumentIds[it];

            return this.RoslynProject.GetDocument(existing).WithText(SourceText.From(it.Contents, encoding, SourceHashAlgorithm.Sha1)).Project;
        }

        /// <summary>
        /// Fails when the project was derived from an older solution than the workspace's current
        /// one, for example after another change was applied in between.
        /// </summary>
        private void ApplyProject(Project modifiedProject)
        {
            if (!workspaceLazy.Value.TryApplyChanges(modifiedProject.Solution))
            {
                throw new InvalidOperationException("Cannot apply changes, the provided project is not linked to current solution of the workspace!");
            }
        }

        /// <summary>
        /// The modification must return a project derived from RoslynProject, or ApplyProject
        /// throws; after applying, the workspace state is copied back into the items.
        /// </summary>
        public void ModifyProject(Func<Project, Project> modification)
        {
            // Forces the lazy workspace to exist before the modification runs.
            var _ = RoslynProject;
            var modifiedProject = modification(RoslynProject);
            ApplyProject(modifiedProject);

            SyncRoslynToItems(RoslynProject);
        }

        private void SyncRoslynToItems(Project project)
        {
            isApplying = true;
            try
            {
                // Reverse map from document id to item; notExisting starts with every tracked
                // item, and each one matched to a document is struck off.
                var documentsById = itemDocumentIds.ToDictionary(x => x.Value, x => x.Key);
                var notExisting = itemDocumentIds.Keys.ToList();
                foreach (var document in project.Documents)
                {
                    var updatedContents = document.GetTextAsync().Result.ToString();
                    if (documentsById.TryGetValue(document.Id, out var item))
                    {
                        notExisting.Remove(item);

                        // A differing FilePath means the modification moved the document, so the
                        // item is moved to match.
                        if (document.FilePath != item.Path)
                        {
                            qsProject.MoveItem(item, document.FilePath);
                        }

                        if (item.Contents != updatedContents)
                        {
                            var originalContents = item.Contents;
                            item.Contents = updatedContents;
                            var updatedDocument = project.GetDocument(document.Id);
                            // Keeps the caret near the same text after the contents are replaced.
                            ResetPosition(item, originalContents, updatedContents);
                        }
                    }
                    else
                    {
                        // A document with no tracked item was added by the modification, so a new
                        // code file is created and linked to its id.
                        var codeFile = (RoslynCodeFile)qsProject.AddCodeFile(document.FilePath, updatedContents);
                        itemDocumentIds[codeFile] = document.Id;
                    }
                }
                // Items left over had their documents removed by the modification and are removed
                // from the project and the map.
                notExisting.ForEach(it =>
                {
                    qsProject.RemoveCodeItem(it);
                    itemDocumentIds.Remove(it);
                });
            }
            finally
            {
                isApplying = false;
            }
        }

        /// <summary>
        /// Maps the selection start through a character diff of old and new text. Example: original
        /// "abc", updated "Xabc", selection 1 becomes 2, because one character was inserted before
        /// it.
        /// </summary>
        private void ResetPosition(CodeFile file, string originalText, string updatedText)
        {
            var selectionStart = file.SelectionStart;
            var dmp = new diff_match_patch();
            var diffs = dmp.diff_main(originalText, updatedText);
            var newSelectionStart = dmp.diff_xIndex(diffs, selectionStart);
            file.SelectionStart = newSelectionStart;
        }

        public Document GetDocument(RoslynCodeFile file)
        {
            return RoslynProject.GetDocument(itemDocumentIds[file]);
        }

        /// <summary>
        /// Linear scan of the map; Single throws if the document is not tracked.
        /// </summary>
        public RoslynCodeFile GetItem(Document document)
        {
            return itemDocumentIds.Where(x => x.Value == document.Id).Single().Key;
        }
    }
}
