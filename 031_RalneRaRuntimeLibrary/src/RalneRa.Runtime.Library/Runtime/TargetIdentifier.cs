/*
 * Immutable, serializable pair of a target kind and id, both set at construction and not checked
 * for null.
 */
using System;

namespace RalneRa.Runtime.Library
{
    [Serializable]
    public class TargetIdentifier
    {
        public TargetIdentifier(string kind, string id)
        {
            Kind = kind;
            Id = id;
        }

        public string Kind { get; }
        public string Id { get; }
    }
}
