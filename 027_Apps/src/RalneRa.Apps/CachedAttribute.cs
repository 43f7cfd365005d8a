using System;

namespace RalneRa.Apps
{
    /// <summary>
    /// Use to mark methods of apps implementing <see cref="IRalneRaApp"/> to cache function results.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class CachedAttribute : Attribute
    {
        /// <summary>
        /// Create <see cref="CachedAttribute"/> with <see cref="Kind"/> of caching.
        /// </summary>
        /// <param name="kind">Kind of function results caching.</param>
        public CachedAttribute(CacheKind kind = CacheKind.Memory)
        {
            Kind = kind;
        }

        /// <summary>
        /// Kind of function results caching.
        /// </summary>
        public CacheKind Kind { get; }
    }
}
