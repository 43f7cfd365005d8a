/*
 * Event arguments with four name sets for added and deleted tables and variables; they start
 * empty, are filled after construction, and collapse exact duplicates but keep names differing
 * only in case.
 */
using System;
using System.Collections.Generic;

namespace RalneRa.Data
{
    public class SchemaChangedEventArgs : EventArgs
    {
        public HashSet<string> DeletedTables { get; } = new HashSet<string>();
        public HashSet<string> AddedTables { get; } = new HashSet<string>();

        public HashSet<string> DeletedVariables { get; } = new HashSet<string>();
        public HashSet<string> AddedVariables { get; } = new HashSet<string>();

        public SchemaChangedEventArgs()
        {
        }
    }
}
