/*
 * Contract for asynchronously obtaining a value of type K to use as an argument.
 */
using System.Threading.Tasks;

namespace RalneRa.Apps.Http
{
    public interface IArgPrompter<K>
    {
        Task<K> PromptForArgAsync();
    }
}
