/*
 * Contract for reporting whether something is in scope and when that changes.
 */
using System;

namespace RalneRa.Runtime.Library
{
    public interface IBoundaryChecker
    {
        bool IsInScope { get; }

        event EventHandler IsInScopeChanged;
    }
}
