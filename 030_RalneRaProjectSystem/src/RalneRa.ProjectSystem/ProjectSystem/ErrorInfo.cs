/*
 * Lists diagnostic severities in order from Hidden (0) up to Error (3).
 */
using RalneRa.ProjectSystem.Symbols;
using RalneRa.ProjectSystem.Symbols.Base;

namespace RalneRa.ProjectSystem
{
    public enum ErrorSeverity
    {
        Hidden,
        Info,
        Warning,
        Error
    }
}
