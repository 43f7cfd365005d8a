/*
 * Event arguments carrying a single variable reference, fixed at construction and read-only.
 */
using System;

namespace RalneRa.Data
{
    public class VariableChangedEventArgs : EventArgs
    {
        public VariableChangedEventArgs(IVariable variable)
        {
            Variable = variable;
        }

        public IVariable Variable { get; }
    }
}
