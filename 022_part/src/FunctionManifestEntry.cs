/*
 * Holds one callable function in the manifest: its display name, optional description,
 * implementing type and method, FunctionKind, volatility flag, whether a cancellation token is
 * passed, and its arguments. ApplicationManifest keeps these entries in Functions and lists each
 * Name and Description in its summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Runtime.Client
{
    [Serializable]
    public class FunctionManifestEntry
    {
        public string Name { get; }
        public string? Description { get; }
        public string ContainingTypeName { get; }
        public string MethodName { get; }
        public FunctionKind Kind { get; }
        public bool IsVolatile { get; }
        public bool PassCancellationToken { get; }

        public IEnumerable<ArgumentManifestEntry> Arguments { get; }

        public FunctionManifestEntry(
            string name,
            string? description,
            string containingTypeName,
            string methodName,
            FunctionKind kind,
            bool isVolatile,
            IEnumerable<ArgumentManifestEntry> arguments,
            bool passCancellationToken
        )
        {
            Name = name;
            Description = description;
            ContainingTypeName = containingTypeName;
            MethodName = methodName;
            Kind = kind;
            IsVolatile = isVolatile;
            PassCancellationToken = passCancellationToken;
            // A null argument list becomes empty, and ToList copies it so the entry keeps its own
            // list.
            Arguments = (arguments ?? Array.Empty<ArgumentManifestEntry>()).ToList();
        }
    }
}
