/*
 * Extends the assembly loader to load an assembly from a project DLL item.
 */
using RalneRa.Apps.Contract;
using System.Reflection;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface IProjectAssemblyLoader : IAssemblyLoader
    {
        Assembly GetAssembly(DllItem dll);
    }
}
