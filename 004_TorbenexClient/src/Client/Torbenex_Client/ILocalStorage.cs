/*
 * Stores and retrieves reference-type values by name, with synchronous and asynchronous variants.
 */
using System.Threading.Tasks;

namespace Torbenex.Client
{
    public interface ILocalStorage<T> where T : class
    {
        T Get(string name);
        void Set(string name, T value);
        Task<T> GetAsync(string name);
        Task SetAsync(string name, T value);
    }
}
