using System;

namespace RalneRa.Data
{
    /// <summary>
    /// Variable that can be shared with the user. Live representation of a variable from
    /// source code.
    /// </summary>
    public interface IVariable
    {
        string Name { get; }
        /// <summary>
        /// Type of the variable e.g. typeof(int)
        /// </summary>
        Type Type { get; }
        /// <summary>
        /// Current value of the variable
        /// </summary>
        object Value { get; set; }
        /// <summary>
        /// Saves the variable.
        /// </summary>
        void Save();
    }
}
