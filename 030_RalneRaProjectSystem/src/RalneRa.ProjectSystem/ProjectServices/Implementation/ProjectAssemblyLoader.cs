/*
 * Finds and loads assemblies for a project by matching a DLL file name against the relative paths
 * of the project's references, then loading the first match from its absolute path. The
 * constructor hooks the app domain's resolve event, so dependencies requested by registered
 * assemblies, or with no known requester, are resolved the same way. Assemblies loaded for a
 * DllItem are cached per item and registered, which widens which resolve requests the handler
 * answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalneRa.Apps.Contract;

namespace RalneRa.ProjectSystem.ProjectServices.Implementation
{
    internal class ProjectAssemblyLoader : IProjectAssemblyLoader, IAssemblyLoader
    {
        private readonly IReferencesCollection referencesCollection;
        /// <summary>
        /// Weak keys let a DllItem be collected along with its cached entry.
        /// </summary>
        private System.Runtime.CompilerServices.ConditionalWeakTable<DllItem, Assembly> itemAssemblies = new System.Runtime.CompilerServices.ConditionalWeakTable<DllItem, Assembly>();
        /// <summary>
        /// Holds the assemblies whose dependency requests the resolve handler will answer.
        /// </summary>
        private HashSet<Assembly> assemblies = new HashSet<Assembly>();

        public ProjectAssemblyLoader(IReferencesCollection referencesCollection)
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            this.referencesCollection = referencesCollection;
        }

        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Other requests get null, leaving them unresolved by this handler.
            if (assemblies.Contains(args.RequestingAssembly) || args.RequestingAssembly == null)
            {
                return GetAssembly(new AssemblyName(args.Name).Name);
            }
            return null;
        }
        public Assembly GetAssembly(string name)
        {
            // The narrower RalneRa and framework set is tried first; if it has no match, every
            // reference kind plus project bin DLLs is searched, and null means neither matched.
            Assembly a = LoadAssemblyFrom(name + ".dll", referencesCollection.GetReferences(includeRalneRaReferences: true, includeLocalReferences: false, includeFrameworkReferences: true, includeNugetReferences: false, includeProjectLibReferences: false));
            if (a == null)
            {
                a = LoadAssemblyFrom(name + ".dll", referencesCollection.GetReferences(true, true, true, true, true, includeProjectBinDlls: true));
            }
            return a;
        }

        private Assembly LoadAssemblyFrom(string name, IEnumerable<ManagedReference> optionsPaths)
        {
            // The match is an exact, case-insensitive comparison with the whole relative path, so
            // "Foo.dll" does not match "lib\Foo.dll"; LINQ's laziness means only the first match
            // is loaded.
            return optionsPaths
                .Where(r => string.Equals(name, r.RelativePath, StringComparison.OrdinalIgnoreCase))
                .Select(r => Assembly.LoadFrom(r.AbsolutePath))
                .FirstOrDefault();
        }

        public Assembly GetAssembly(DllItem dll)
        {
            if (!itemAssemblies.TryGetValue(dll, out Assembly a))
            {
                a = LoadAssemblyFrom(dll.NameWithExtension, referencesCollection.GetReferences(true, true, true, true, true, includeProjectBinDlls: true));
                if (a == null)
                {
                    throw new ArgumentException("No assembly was found for item " + dll.Path + "! This item does not appear to be registered in this project.");
                }
                itemAssemblies.Add(dll, a);
                RegisterAssembly(a);
            }
            return a;
        }

        public Assembly RegisterAssembly(Assembly a)
        {
            assemblies.Add(a);
            return a;
        }
    }
}
