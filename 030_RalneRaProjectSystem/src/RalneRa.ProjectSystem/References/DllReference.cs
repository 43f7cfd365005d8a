/*
 * Describes a DLL reference by its absolute path, with a managed variant that can supply a Roslyn
 * MetadataReference and a native variant filed under an architecture folder. Each subclass defines
 * its own relative path, while Name is the file name without extension.
 */
using System;
using System.IO;
using Microsoft.CodeAnalysis;
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem.Tools;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public abstract class DllReference
    {
        public DllReference(string absolutePath)
        {
            AbsolutePath = absolutePath;
        }

        public string AbsolutePath { get; }

        public abstract string RelativePath { get; }

        public string Name => Path.GetFileNameWithoutExtension(this.AbsolutePath);
    }

    public class ManagedReference : DllReference
    {
        /// <summary>
        /// The MetadataReference is built on the first ToMetadataReference call and reused
        /// afterwards.
        /// </summary>
        private Lazy<MetadataReference> metadataReferenceLazy;

        public ManagedReference(PortableExecutableReference portableExecutableReference) : base(portableExecutableReference.FilePath)
        {
            this.metadataReferenceLazy = new Lazy<MetadataReference>(() => portableExecutableReference);
        }

        public ManagedReference(string absolutePath) : base(absolutePath)
        {
            this.metadataReferenceLazy = new Lazy<MetadataReference>(() => AssemblyHelper.GetReference(absolutePath));
        }

        /// <summary>
        /// For example, an absolute path ending in "libs/Foo.dll" gives "Foo.dll".
        /// </summary>
        public override string RelativePath => System.IO.Path.GetFileName(AbsolutePath);

        public MetadataReference ToMetadataReference()
        {
            return metadataReferenceLazy.Value;
        }
    }

    public class NativeReference : DllReference
    {
        private readonly IPathResolver pathResolver;

        public NativeReference(string absolutePath, string architecture, IPathResolver pathResolver) : base(absolutePath)
        {
            this.Architecture = architecture;
            this.pathResolver = pathResolver;
        }

        public string Architecture { get; }

        /// <summary>
        /// The resolver combines the architecture with the name it gives for the absolute path, so
        /// "x64" and a path ending in "Bar.dll" gives "Bar.dll" under "x64".
        /// </summary>
        public override string RelativePath => this.pathResolver.CombinePath(this.Architecture, this.pathResolver.GetName(AbsolutePath));
    }
}
