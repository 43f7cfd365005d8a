using System.Collections.Immutable;
using System.IO;
using Microsoft.CodeAnalysis;
using RalneRa.ProjectSystem.ProjectServices;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// Resolves a script's #r directives: a dll of the project (by its path in the project) or a dll on disk.
    /// </summary>
    class QSSscriptMetadataReferenceResolver : MetadataReferenceResolver
    {
        private readonly IProject project;
        private readonly IShadowFileAccessor shadowFileAccessor;

        public QSSscriptMetadataReferenceResolver(IProject project, IShadowFileAccessor shadowFileAccessor)
        {
            this.project = project;
            this.shadowFileAccessor = shadowFileAccessor;
        }

        public override ImmutableArray<PortableExecutableReference> ResolveReference(string reference, string baseFilePath, MetadataReferenceProperties properties)
        {
            var path = project.TryGetItem<DllItem>(reference).Map(shadowFileAccessor.GetItemShadowCopy).Reduce(() => File.Exists(reference) ? reference : null);
            return path == null ? ImmutableArray<PortableExecutableReference>.Empty : ImmutableArray.Create(AssemblyHelper.GetReference(path));
        }

        public override bool Equals(object other) => other is QSSscriptMetadataReferenceResolver r && r.project == project;

        public override int GetHashCode() => HashHelper.GetCompositeHashCode(project.GetHashCode(), GetType());
    }
}
