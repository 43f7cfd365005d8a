namespace RalneRa.ProjectSystem
{
    public static class InteractiveScriptExtensions
    {
        /// <summary>
        /// The kind of script, as the IDE names it to the user.
        /// </summary>
        public static string GetFriendlyName(this InteractiveScript script) => script switch
        {
            CSScript _ => "C# script",
            SQLiteScript _ => "SQLite script",
            PostgreSQLScript _ => "PostgreSQL script",
            MySQLScript _ => "MySQL script",
            MsSQLScript _ => "SQL Server script",
            OracleScript _ => "Oracle script",
            SnowflakeSQLScript _ => "Snowflake script",
            OdbcScript _ => "ODBC script",
            _ => "script"
        };
    }
}
