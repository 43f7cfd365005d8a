/*
 * Works out which assemblies a project references and merges them by name. The sources are entries
 * in the project configuration, dlls from NuGet packages, dlls in the project's lib folder and the
 * project's output dll. Configuration entries are tried, in order, as a rooted path, as a file
 * beside this assembly, and as a framework reference. The result is built lazily once and cached
 * until the configuration changes. Configuration changes, and lib dll additions or deletions,
 * raise ReferencesChanged. Native references from the configuration are resolved to rooted paths
 * and tagged "x64" or "x86" from the machine field of their PE header.
 */
using NLog;
using RalneRa.NuGet;
using RalneRa.ProjectSystem.ProjectServices.Implementation;
using RalneRa.ProjectSystem.Tools;
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EventArgs = System.EventArgs;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public class ReferencesCollection : IReferencesCollection
    {
        /// <summary>
        /// ralneraPath is the folder of this assembly, taken from its CodeBase URI as a local path.
        /// On a 64-bit OS the framework path is built under Program Files (x86), otherwise under
        /// Program Files.
        /// </summary>
        static ReferencesCollection()
        {
            ralneraPath = Path.GetDirectoryName(new Uri(typeof(ReferencesCollection).Assembly.CodeBase).LocalPath);
            frameworkReferencesPath = Path.Combine(
                Environment.GetFolderPath(Environment.Is64BitOperatingSystem
                    ? Environment.SpecialFolder.ProgramFilesX86
                    : Environment.SpecialFolder.ProgramFiles),
                @"Reference Assemblies\Microsoft\Framework\.NETFramework\v4.X");
        }

        private static NLog.ILogger logger = LogManager.GetLogger("ReferencesCollection");
        private static string ralneraPath;
        //not distributed strictly to MS .NET framework but closely tied to it
        //not available in MS .NET core now -> still treat like RalneRa dlls
        private static HashSet<string> nonDistributedLocalFiles = new HashSet<string>
        {
            "Microsoft.Office.Interop.Excel.dll",
            "Microsoft.Vbe.Interop.Forms.dll",
            "office.dll",
            "RalneRa.Apps.Contract.dll"
        };
        private static string frameworkReferencesPath;

        public ReferencesCollection(
            ProjectBase projectBase,
            IPackageContainer packageContainer, 
            IShadowFileAccessor shadowFileAccessor)
        {
            this.projectBase = projectBase;
            this.packageContainer = packageContainer;
            this.shadowFileAccessor = shadowFileAccessor;
            // Nothing is read from the configuration until GetReferences or GetNativeReferences
            // first touches Value.
            configReferencesLazy = new Lazy<ConfigReferences>(GetConfigFileReferences);
            this.projectBase.ConfigurationChanged += ProjectBase_ConfigurationChanged;
            this.projectBase.ItemAdded += ProjectBase_ItemAdded;
            // ItemDeleted is routed to the same handler, so removing a lib dll raises
            // ReferencesChanged just as adding one does.
            this.projectBase.ItemDeleted += ProjectBase_ItemAdded;//Deleted event has same structure
        }

        private void ProjectBase_ItemAdded(object sender, ItemEventArgs e)
        {
            // Only a DllItem whose parent, as reported by PathResolver, is exactly "lib" counts.
            // Any other item, or a dll in another folder, raises nothing.
            if (e.Item is DllItem && projectBase.PathResolver.GetParent(e.Item.Path) == "lib")
            {
                ReferencesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ProjectBase_ConfigurationChanged(object sender, EventArgs e)
        {
            // The cached Lazy is replaced before the event fires, so a subscriber that calls
            // GetReferences from its handler sees the new configuration.
            configReferencesLazy = new Lazy<ConfigReferences>(GetConfigFileReferences);
            ReferencesChanged?.Invoke(this, EventArgs.Empty);
        }

        private readonly ProjectBase projectBase;
        private readonly IPackageContainer packageContainer;
        private readonly IShadowFileAccessor shadowFileAccessor;
        private Lazy<ConfigReferences> configReferencesLazy;

        public event EventHandler ReferencesChanged;

        public IEnumerable<ManagedReference> GetReferences(bool includeRalneRaReferences, bool includeLocalReferences, bool includeFrameworkReferences, bool includeNugetReferences, bool includeProjectLibReferences, bool includeProjectOutputReferences)
        {
            // Entries are keyed by Name, and a later source overwrites an earlier one with the
            // same name. The order is framework, RalneRa, NuGet, local, project lib, project
            // output. For example, if both NuGet and the lib folder supply Foo, the lib folder
            // copy is kept.
            var refs = new Dictionary<string, ManagedReference>();

            // The indexer assignment never throws on a duplicate name; it silently replaces the
            // entry.
            void addRange(IEnumerable<ManagedReference> references) => references.ForEach(r => refs[r.Name] = r);

            if (includeFrameworkReferences)
            {
                // All three configuration lists come from the same cached ConfigReferences, so
                // resolution runs at most once per configuration.
                addRange(configReferencesLazy.Value.FrameworkReferences);
            }

            if (includeRalneRaReferences)
            {
                addRange(configReferencesLazy.Value.RalneRaReferences);
            }

            if (includeNugetReferences)
            {
                addRange(GetNugetLibFileReferences());
            }

            if (includeLocalReferences)
            {
                addRange(configReferencesLazy.Value.LocalReferences);
            }

            if (includeProjectLibReferences)
            {
                addRange(GetProjectLibFileReferences());
            }

            if (includeProjectOutputReferences)
            {
                addRange(GetProjectBinFileReferences());
            }

            return refs.Values.AsEnumerable();
        }


        public IEnumerable<NativeReference> GetNativeReferences()
        {
            // Native references are resolved together with the managed configuration references,
            // so the first call here also resolves the managed ones.
            return configReferencesLazy.Value.NativeReferences;
        }

        private ConfigReferences GetConfigFileReferences()
        {
            var localReferences = new List<ManagedReference>();
            var ralneraReferences = new List<ManagedReference>();
            var frameworkReferences = new List<ManagedReference>();

            // The first lookup that succeeds wins. A name that resolves nowhere is logged and left
            // out, not thrown.
            foreach (var refFileName in projectBase.Configuration.References)
            {
                var myOption = TryFindLocalDll(refFileName);
                if (myOption.HasValue)
                {
                    myOption.Do(localReferences.Add);
                    continue;
                }

                myOption = TryFindRalneRaDll(refFileName);
                if (myOption.HasValue)
                {
                    // nonDistributedLocalFiles is matched against the configured string as
                    // written, with the HashSet's default comparer. A matching file found in the
                    // RalneRa folder goes into the framework list.
                    myOption.Do(r =>
                    {
                        //not distributed strictly to MS .NET framework but closely tied to it
                        //not available in MS .NET core now -> still treat like RalneRa dlls
                        if (nonDistributedLocalFiles.Contains(refFileName))
                        {
                            frameworkReferences.Add(r);
                        }
                        else
                        {
                            ralneraReferences.Add(r);
                        }
                    });
                    continue;
                }

                myOption = TryFindFrameworkReference(refFileName);
                if (myOption.HasValue)
                {
                    myOption.Do(frameworkReferences.Add);
                    continue;
                }
                logger.Error($"Failed to resolve reference '{refFileName}'.");
            }

            // A native path that throws is logged and becomes null, and the null is filtered out.
            // ToList forces this now, so failures are logged once per configuration load.
            var nativeReferences = projectBase.Configuration.NativeReferences
                .Select(path =>
                {
                    try
                    {
                        return GetNativeReference(path);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, $"Failed to resolve native reference: {path}");
                        return null;
                    }
                })
                .Where(x => x != null)
                .ToList();

            return new ConfigReferences(localReferences, ralneraReferences, frameworkReferences, nativeReferences);
        }

        public enum MachineType: ushort
        {
            IMAGE_FILE_MACHINE_UNKNOWN = 0,
            IMAGE_FILE_MACHINE_AM33 = 0x1d3,
            IMAGE_FILE_MACHINE_AMD64 = 0x8664,
            IMAGE_FILE_MACHINE_ARM = 0x1c0,
            IMAGE_FILE_MACHINE_EBC = 0xebc,
            IMAGE_FILE_MACHINE_I386 = 0x14c,
            IMAGE_FILE_MACHINE_IA64 = 0x200,
            IMAGE_FILE_MACHINE_M32R = 0x9041,
            IMAGE_FILE_MACHINE_MIPS16 = 0x266,
            IMAGE_FILE_MACHINE_MIPSFPU = 0x366,
            IMAGE_FILE_MACHINE_MIPSFPU16 = 0x466,
            IMAGE_FILE_MACHINE_POWERPC = 0x1f0,
            IMAGE_FILE_MACHINE_POWERPCFP = 0x1f1,
            IMAGE_FILE_MACHINE_R4000 = 0x166,
            IMAGE_FILE_MACHINE_SH3 = 0x1a2,
            IMAGE_FILE_MACHINE_SH3DSP = 0x1a3,
            IMAGE_FILE_MACHINE_SH4 = 0x1a6,
            IMAGE_FILE_MACHINE_SH5 = 0x1a8,
            IMAGE_FILE_MACHINE_THUMB = 0x1c2,
            IMAGE_FILE_MACHINE_WCEMIPSV2 = 0x169,
        }

        /// <summary>
        /// Offset 0x3C holds a 32-bit pointer to the PE signature. The 16-bit machine field follows
        /// the four signature bytes directly. The method throws when the signature does not match.
        /// </summary>
        public static MachineType GetDllMachineType(string dllPath)
        {
            var fs = new FileStream(dllPath, FileMode.Open, FileAccess.Read);
            var br = new BinaryReader(fs);
            fs.Seek(0x3c, SeekOrigin.Begin);
            Int32 peOffset = br.ReadInt32();
            fs.Seek(peOffset, SeekOrigin.Begin);
            UInt32 peHead = br.ReadUInt32();
            if (peHead != 0x00004550) // "PE\0\0", little-endian)
                throw new Exception("Can't find PE header");
            MachineType machineUint = (MachineType)br.ReadUInt16();
            br.Close();
            fs.Close();
            return machineUint;
        }

        /// <summary>
        /// Only IA64 and AMD64 count as 64-bit. ARM, UNKNOWN and any value outside the enum return
        /// false, so the caller tags them "x86".
        /// </summary>
        public static bool UnmanagedDllIs64Bit(string dllPath)
        {
            var machineUint = GetDllMachineType(dllPath);
            if (machineUint == MachineType.IMAGE_FILE_MACHINE_IA64 ||
                machineUint == MachineType.IMAGE_FILE_MACHINE_AMD64)
            {
                return true;
            }

            return false;
        }

        private Option<ManagedReference> TryFindFrameworkReference(string dll)
        {
            // Map turns a found PortableExecutableReference into a ManagedReference. None passes
            // through unchanged.
            return AssemblyHelper.TryGetReference(dll)
                .Map(p => GetReference(p.FilePath));
        }

        private Option<ManagedReference> TryFindLocalDll(string dll)
        {
            // A relative name is never checked here. A rooted path that does not exist also
            // returns None, and the caller then tries the RalneRa folder.
            if (Path.IsPathRooted(dll))
            {
                logger.Trace($"Probing for local file {dll}");
                if (File.Exists(dll))
                {
                    return GetReference(dll);
                }
            }

            return None.Value;
        }

        private Option<ManagedReference> TryFindRalneRaDll(string dll)
        {
            logger.Trace($"Probing for file {dll} in RalneRa folder");
            // Path.Combine returns dll unchanged when it is rooted. A relative name may include
            // subfolders below ralneraPath.
            string path = Path.Combine(ralneraPath, dll);
            if (File.Exists(path))
            {
                return GetReference(path);
            }

            return None.Value;
        }

        private IEnumerable<ManagedReference> GetProjectLibFileReferences()
        {
            // Each lib dll is replaced by the path of its shadow copy, so the reference points at
            // the copy and not the project file. The sequence is lazy and is evaluated when
            // GetReferences enumerates it.
            return projectBase.GetLibDlls()
                .Select(shadowFileAccessor.GetItemShadowCopy)
                .Select(f => GetReference(f));
        }

        private IEnumerable<ManagedReference> GetProjectBinFileReferences()
        {
            // When there is no output, Reduce yields null. That null is turned into an empty
            // array, so callers always get a sequence.
            var refs = projectBase.TryGetOutput()
                .Map(o => o.Dll)
                .Map(shadowFileAccessor.GetItemShadowCopy)
                .Map(f => GetReference(f))
                .Reduce(() => null);

            return refs == null ? new ManagedReference[] { } : new[] { refs };
        }

        private IEnumerable<ManagedReference> GetNugetLibFileReferences()
        {
            // Packages are flattened to components and then to lib files. Only files whose
            // extension is "dll", in any case, are kept: "Foo.DLL" stays and "Foo.xml" is dropped.
            return packageContainer.GetPackagesList()
                .SelectMany(p => p.Components)
                .SelectMany(c => c.LibFiles)
                .Select(f => f.SourceAbsolutePathExpanded())
                .Where(f => string.Equals(Path.GetExtension(f).TrimStart('.'), "dll", StringComparison.OrdinalIgnoreCase))
                .Select(f => GetReference(f));
        }

        private NativeReference GetNativeReference(string path)
        {
            // A relative path is combined with ralneraPath and resolved again. Because ralneraPath
            // is rooted, this recursion goes at most one level deep.
            if (Path.IsPathRooted(path))
            {
                if (File.Exists(path) && string.Equals(Path.GetExtension(path).TrimStart('.'), "dll", StringComparison.OrdinalIgnoreCase))
                {
                    return new NativeReference(path,
                        UnmanagedDllIs64Bit(path)
                            ? "x64"
                            : "x86", projectBase.PathResolver);
                }

                // The caller in GetConfigFileReferences catches this exception, logs it and drops
                // the entry.
                throw new ArgumentException($"Path to the native dll {path} does not exist or is not a dll", path);
            }
            return GetNativeReference(Path.Combine(ralneraPath, path));
        }

        /// <summary>
        /// This overload serves framework lookups, which yield a PortableExecutableReference rather
        /// than a path.
        /// </summary>
        private ManagedReference GetReference(Microsoft.CodeAnalysis.PortableExecutableReference portableExecutableReference)
            => new ManagedReference(portableExecutableReference);

        private ManagedReference GetReference(string path)
            => new ManagedReference(path);

        /// <summary>
        /// Holds the four lists produced by one configuration resolution. Each list is set only in
        /// the constructor and exposed read-only.
        /// </summary>
        class ConfigReferences
        {
            public ConfigReferences(IEnumerable<ManagedReference> localReferences,
                IEnumerable<ManagedReference> ralneRaReferences, IEnumerable<ManagedReference> frameworkReferences, IEnumerable<NativeReference> nativeReferences)
            {
                LocalReferences = localReferences;
                RalneRaReferences = ralneRaReferences;
                FrameworkReferences = frameworkReferences;
                NativeReferences = nativeReferences;
            }

            public IEnumerable<NativeReference> NativeReferences { get; }
            public IEnumerable<ManagedReference> LocalReferences { get; }
            public IEnumerable<ManagedReference> RalneRaReferences { get; }
            public IEnumerable<ManagedReference> FrameworkReferences { get; }
        }
    }
}
