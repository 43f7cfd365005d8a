/*
 * SQL formatting settings: how keywords are cased, and whether tables are given aliases
 * automatically.
 */
namespace RalneRa.ProjectSystem
{
    public enum FormatterKeywordCase
    {
        Unchanged,

        Uppercase,

        Lowercase,
    }

    public interface ISQLCodeSettings
    {
        FormatterKeywordCase FormatterKeywordCase { get; }

        bool AutoAliasTables { get; }
    }
}
