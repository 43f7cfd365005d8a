using System.Reflection;

namespace RalneRa.Apps.Contract
{
    public interface IAssemblyLoader
    {
        Assembly GetAssembly(string name);
    }
}
