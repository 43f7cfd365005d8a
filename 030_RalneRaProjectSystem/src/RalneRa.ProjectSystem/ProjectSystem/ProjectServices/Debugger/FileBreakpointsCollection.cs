/*
 * Holds one file's breakpoints by line; toggling a line adds or removes a breakpoint, and
 * BreakpointAdded and BreakpointRemoved report the changes.
 */
using RalneRa.Debugger;
using System;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface IFileBreakpointsCollection
    {
        void ToggleBreakpointAt(int line);

        IEnumerable<BreakpointLocation> Breakpoints { get; }

        event EventHandler<BreakpointLocationEventArgs> BreakpointAdded;

        event EventHandler<BreakpointLocationEventArgs> BreakpointRemoved;
    }
}
