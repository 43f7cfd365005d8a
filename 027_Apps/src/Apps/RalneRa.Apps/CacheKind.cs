/*
 * Chooses the caching behaviour: off, or kept in memory.
 */
namespace RalneRa.Apps
{
    public enum CacheKind
    {
        Off,
        Memory
    }
}
