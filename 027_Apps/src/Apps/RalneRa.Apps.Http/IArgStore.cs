/*
 * Holds an argument of type K, and TryGetArg reports whether one is present.
 */
namespace RalneRa.Apps.Http
{
    public interface IArgStore<K>
    {
        bool TryGetArg(out K arg);
        void SetArg(K arg);
    }
}
