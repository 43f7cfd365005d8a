using System;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;

namespace RalneRa.Services
{
    /// <summary>The IDE's image for a project item (a tree node's or a document tab's): its script kind's, else a code or plain file's.</summary>
    public static class ItemImages
    {
        public static Uri GetLogoUri(this ProjectItem item) => item switch
        {
            SQLiteScript => ResourcesHelperIDE.SqliteScriptIconUri,
            MsSQLScript => ResourcesHelperIDE.RibbonSqlServerUri,
            PostgreSQLScript => ResourcesHelperIDE.PostgreScriptIconUri,
            MySQLScript => ResourcesHelperIDE.MySqlScriptIconUri,
            OracleScript => ResourcesHelperIDE.OracleScriptIconUri,
            SnowflakeSQLScript => ResourcesHelperIDE.SnowflakeScriptIconUri,
            OdbcScript => ResourcesHelperIDE.RibbonOdbcUri,
            CSScript => ResourcesHelperIDE.RibbonCSharpUri,
            CodeFile => ResourcesHelperIDE.AddClassFileUri,
            _ => ResourcesHelperIDE.AddFileUri,
        };
    }
}
