/*
 * Always reports in scope; the change event stores no handlers since the value never changes.
 */
using RalneRa.Runtime.Library;
using System;

namespace RalneRa.XLL.Services
{
    internal class GlobalBoundaryChecker : RalneRa.Tools.MBRO, IBoundaryChecker
    {
        public bool IsInScope => true;

        public event EventHandler IsInScopeChanged {
            add { }
            remove { }
        }
    }
}
