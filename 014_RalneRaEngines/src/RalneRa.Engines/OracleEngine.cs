/*
 * Connects to an Oracle database and loads in-memory tabular data into session-private temporary
 * tables, which can later be dropped by name. DoAddTableAsync first creates the table from the
 * selected columns, taking each column type from GetSqlTypeString and quoting each column name
 * with the shared IdentifierService. It then inserts the rows through parameterised multi-row
 * INSERT statements sent in batches. DoAddTableAsync and DoRemoveTableAsync both derive the table
 * name through TempTableName, so a table is dropped under the same name it was created with. Every
 * statement runs on the base class's Connection, which is built by CreateConnection.
 */
using RalneRa.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Client;

namespace RalneRa.Engines
{
    public class OracleEngine : SQLEngineBase
    {
        public const string EngineTypeName = "Oracle";

        /// <summary>
        /// Filled on first read of the IdentifierService property and then shared by every
        /// OracleEngine instance.
        /// </summary>
        static IdentifierService identifierService;

        /// <summary>
        /// Uses the data source from the connection string as the display name, or an empty string
        /// when none is set.
        /// </summary>
        public override string DisplayName => new OracleConnectionStringBuilder(ConnectionString).DataSource??"";

        /// <summary>
        /// Configured for double-quote quoting, with a reserved-word list and a pattern for a
        /// letter followed by letters, digits or underscores.
        /// </summary>
        public static IdentifierService IdentifierService => identifierService ?? (identifierService = new IdentifierService(QuoteMethod.DoubleQuotes, new[] { "ABORT", "ACCEPT", "ACCESS", "ACCESS", "ADD", "ADD", "ADMIN", "AFTER", "ALL", "ALL", "ALLOCATE", "ALTER", "ALTER", "ANALYZE", "AND", "AND", "ANY", "ANY", "ARCHIVE", "ARCHIVELOG", "ARRAY", "ARRAYLEN", "ARRAYLEN", "AS", "AS", "ASC", "ASC", "ASSERT", "ASSIGN", "AT", "AUDIT", "AUTHORIZATION", "AUTHORIZATION", "AVG", "AVG", "BACKUP", "BASE_TABLE", "BECOME", "BEFORE", "BEGIN", "BEGIN", "BETWEEN", "BETWEEN", "BINARY_INTEGER", "BLOCK", "BODY", "BODY", "BOOLEAN", "BY", "BY", "CACHE", "CANCEL", "CASCADE", "CASE", "CHANGE", "CHAR", "CHAR", "CHAR_BASE", "CHARACTER", "CHECK", "CHECK", "CHECKPOINT", "CLOSE", "CLOSE", "CLUSTER", "CLUSTER", "CLUSTERS", "COBOL", "COLAUTH", "COLUMN", "COLUMNS", "COMMENT", "COMMIT", "COMMIT", "COMPILE", "COMPRESS", "COMPRESS", "CONNECT", "CONNECT", "CONSTANT", "CONSTRAINT", "CONSTRAINTS", "CONTENTS", "CONTINUE", "CONTROLFILE", "COUNT", "COUNT", "CRASH", "CREATE", "CREATE", "CURRENT", "CURRENT", "CURRVAL", "CURSOR", "CURSOR", "CYCLE", "DATA_BASE", "DATABASE", "DATABASE", "DATAFILE", "DATE", "DATE", "DBA", "DBA", "DEBUGOFF", "DEBUGON", "DEC", "DECIMAL", "DECIMAL", "DECLARE", "DECLARE", "DEFAULT", "DEFAULT", "DEFINITION", "DELAY", "DELETE", "DELETE", "DELTA", "DESC", "DESC", "DIGITS", "DISABLE", "DISMOUNT", "DISPOSE", "DISTINCT", "DISTINCT", "DO", "DOUBLE", "DROP", "DROP", "DUMP", "EACH", "ELSE", "ELSE", "ELSIF", "ENABLE", "END", "END", "ENTRY", "ESCAPE", "EVENTS", "EXCEPT", "EXCEPTION", "EXCEPTION_INIT", "EXCEPTIONS", "EXCLUSIVE", "EXEC", "EXECUTE", "EXISTS", "EXISTS", "EXIT", "EXPLAIN", "EXTENT", "EXTERNALLY", "FETCH", "FETCH", "FILE", "FLOAT", "FLOAT", "FLUSH", "FOR", "FOR", "FORCE", "FOREIGN", "FORM", "FORTRAN", "FOUND", "FREELIST", "FREELISTS", "FROM", "FROM", "FUNCTION", "FUNCTION", "GENERIC", "GO", "GOTO", "GOTO", "GRANT", "GRANT", "GROUP", "GROUP", "GROUPS", "HAVING", "HAVING", "IDENTIFIED", "IDENTIFIED", "IF", "IMMEDIATE", "IN", "IN", "INCLUDING", "INCREMENT", "INDEX", "INDEX", "INDEXES", "INDICATOR", "INDICATOR", "INITIAL", "INITRANS", "INSERT", "INSERT", "INSTANCE", "INT", "INTEGER", "INTEGER", "INTERSECT", "INTERSECT", "INTO", "INTO", "IS", "IS", "KEY", "LANGUAGE", "LAYER", "LEVEL", "LEVEL", "LIKE", "LIKE", "LIMITED", "LINK", "LISTS", "LOCK", "LOGFILE", "LONG", "LOOP", "MANAGE", "MANUAL", "MAX", "MAX", "MAXDATAFILES", "MAXEXTENTS", "MAXINSTANCES", "MAXLOGFILES", "MAXLOGHISTORY", "MAXLOGMEMBERS", "MAXTRANS", "MAXVALUE", "MIN", "MIN", "MINEXTENTS", "MINUS", "MINUS", "MINVALUE", "MLSLABEL", "MOD", "MODE", "MODE", "MODIFY", "MODULE", "MOUNT", "NATURAL", "NEW", "NEW", "NEXT", "NEXTVAL", "NOARCHIVELOG", "NOAUDIT", "NOCACHE", "NOCOMPRESS", "NOCOMPRESS", "NOCYCLE", "NOMAXVALUE", "NOMINVALUE", "NONE", "NOORDER", "NORESETLOGS", "NORMAL", "NOSORT", "NOT", "NOT", "NOTFOUND", "NOWAIT", "NULL", "NULL", "NUMBER", "NUMBER", "NUMBER_BASE", "NUMERIC", "OF", "OF", "OFF", "OFFLINE", "OLD", "ON", "ON", "ONLINE", "ONLY", "OPEN", "OPEN", "OPTIMAL", "OPTION", "OPTION", "OR", "OR", "ORDER", "ORDER", "OTHERS", "OUT", "OWN", "PACKAGE", "PACKAGE", "PARALLEL", "PARTITION", "PCTFREE", "PCTFREE", "PCTINCREASE", "PCTUSED", "PLAN", "PLI", "POSITIVE", "PRAGMA", "PRECISION", "PRIMARY", "PRIOR", "PRIOR", "PRIVATE", "PRIVATE", "PRIVILEGES", "PROCEDURE", "PROCEDURE", "PROFILE", "PUBLIC", "PUBLIC", "QUOTA", "RAISE", "RANGE", "RAW", "READ", "REAL", "REAL", "RECORD", "RECOVER", "REFERENCES", "REFERENCING", "RELEASE", "REMR", "RENAME", "RENAME", "RESETLOGS", "RESOURCE", "RESOURCE", "RESTRICTED", "RETURN", "REUSE", "REVERSE", "REVOKE", "REVOKE", "ROLE", "ROLES", "ROLLBACK", "ROLLBACK", "ROW", "ROWID", "ROWID", "ROWLABEL", "ROWLABEL", "ROWNUM", "ROWNUM", "ROWS", "ROWTYPE", "RUN", "SAVEPOINT", "SAVEPOINT", "SCHEMA", "SCHEMA", "SCN", "SECTION", "SEGMENT", "SELECT", "SELECT", "SEPARATE", "SEQUENCE", "SESSION", "SET", "SET", "SHARE", "SHARED", "SIZE", "SIZE", "SMALLINT", "SMALLINT", "SNAPSHOT", "SOME", "SORT", "SPACE", "SQL", "SQL", "SQLBUF", "SQLCODE", "SQLCODE", "SQLERRM", "SQLERROR", "SQLSTATE", "START", "START", "STATEMENT", "STATEMENT_ID", "STATISTICS", "STDDEV", "STOP", "STORAGE", "SUBTYPE", "SUCCESSFUL", "SUM", "SUM", "SWITCH", "SYNONYM", "SYSDATE", "SYSTEM", "TABAUTH", "TABLE", "TABLE", "TABLES", "TABLES", "TABLESPACE", "TASK", "TEMPORARY", "TERMINATE", "THEN", "THEN", "THREAD", "TIME", "TO", "TO", "TRACING", "TRANSACTION", "TRIGGER", "TRIGGERS", "TRUNCATE", "TYPE", "UID", "UNDER", "UNION", "UNION", "UNIQUE", "UNIQUE", "UNLIMITED", "UNTIL", "UPDATE", "UPDATE", "USE", "USE", "USER", "USING", "VALIDATE", "VALUES", "VALUES", "VARCHAR", "VARCHAR", "VARCHAR2", "VARCHAR2", "VARIANCE", "VIEW", "VIEW", "VIEWS", "WHEN", "WHEN", "WHENEVER", "WHERE", "WHERE", "WHILE", "WITH", "WITH", "WORK", "WORK", "WRITE", "XOR", "FALSE", "TRUE" }, "^[A-Za-z]\\w*$"));

        public OracleEngine(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Runs the text synchronously on the shared Connection, with no parameters, and discards
        /// any result rows.
        /// </summary>
        public void ExecuteCommand(string command)
        {
            var cmd = Connection.CreateCommand();
            cmd.CommandText = command;
            cmd.ExecuteNonQuery();
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new OracleConnection(connectionString);
        }

        protected override async Task DoAddTableAsync(ITabular data, bool includeHiddenColumns, CancellationToken cancellationToken)
        {   
            // This is a deferred query, so it is enumerated again by each foreach and by every
            // Count() call in the row loop.
            var columns = data.Columns.Where(c => includeHiddenColumns || !c.IsHidden);
            var tempTableName = TempTableName(data.Name);
            // Maps each output column position to its index in the source row; with columns A
            // (hidden), B and C and hidden columns excluded, this gives [1, 2].
            var columnIndexes = data.Columns.Select((c, idx) => new { c, idx }).Where(x => includeHiddenColumns || !x.c.IsHidden).Select(x => x.idx).ToArray();
            // The table is private to the session, and its name carries the ORA$PTT_ prefix from
            // TempTableName.
            var sql = new StringBuilder($"CREATE PRIVATE TEMPORARY TABLE {tempTableName}(");
            foreach (var column in columns)
                sql.Append($"{IdentifierService.QuoteIdentifier(column.Name)} {GetSqlTypeString(column.DataType)},");
            // Drops the trailing comma left after the last column definition.
            sql.Remove(sql.Length - 1, 1);
            // PRESERVE DEFINITION keeps the table after a commit, so it lasts until it is dropped
            // or the session ends.
            sql.Append(") ON COMMIT PRESERVE DEFINITION");
            var sqlCreateTableCommand = sql.ToString();
            var command = Connection.CreateCommand();
            command.CommandText = sqlCreateTableCommand;
            await command.ExecuteNonQueryAsync(cancellationToken);


            var parameters = new List<OracleParameter>();
            // Rows are copied into an array once so the loop can index them by position.
            var rows = data.Rows.ToArray();
            // With no rows, only the empty table is created.
            if (data.Rows.Any())
            {
                var stringInsertCommand = new StringBuilder($"INSERT INTO {tempTableName} (");
                foreach (var column in columns)
                    stringInsertCommand.Append($"{IdentifierService.QuoteIdentifier(column.Name)}, ");
                // Strips the trailing ", " after the last column name.
                stringInsertCommand.Remove(stringInsertCommand.Length - 2, 2);
                stringInsertCommand.Append(") VALUES ");
                // This INSERT ... VALUES prefix is kept so that each new batch can start from it
                // again.
                var insertCommandWithoutValues = stringInsertCommand.ToString();

                for (int i = 0; i < rows.Length; i++)
                {
                    stringInsertCommand.Append("(");
                    for (int j = 0; j < columns.Count(); j++)
                    {
                        // Reads the value through columnIndexes so that hidden columns in the
                        // source row are skipped.
                        var item = rows[i][columnIndexes[j]];
                        // Names count up within a batch; with two columns, the third row of a
                        // batch gets p4 and p5.
                        var paramName = $"p{parameters.Count}";
                        parameters.Add(new OracleParameter(paramName, item));
                        stringInsertCommand.Append($":{paramName}, ");
                    }
                    stringInsertCommand.Remove(stringInsertCommand.Length - 2, 2);
                    stringInsertCommand.Append("), ");
                    // Sends a batch once its SQL text reaches 100000 characters, but never on the
                    // last row, so the final statement after the loop always has at least one row
                    // left.
                    if (stringInsertCommand.Length >= 100000 && i < rows.Length - 1)
                    {
                        // Removes the ", " after the last row tuple before the batch is executed.
                        stringInsertCommand.Remove(stringInsertCommand.Length - 2, 2);
                        sqlCreateTableCommand = stringInsertCommand.ToString();

                        command = Connection.CreateCommand();
                        command.CommandText = sqlCreateTableCommand;
                        parameters.ForEach(p => command.Parameters.Add(p));
                        await command.ExecuteNonQueryAsync(cancellationToken);
                        // Clearing the list restarts parameter names at p0 for the next batch and
                        // keeps it from reusing parameters already sent.
                        parameters.Clear();
                        stringInsertCommand.Clear();
                        stringInsertCommand.Append(insertCommandWithoutValues);
                    }
                }
                // Sends the remaining rows, which are either every row or the rows after the last
                // batch sent.
                stringInsertCommand.Remove(stringInsertCommand.Length - 2, 2);
                sqlCreateTableCommand = stringInsertCommand.ToString();
                command = Connection.CreateCommand();
                parameters.ForEach(p => command.Parameters.Add(p));
                command.CommandText = sqlCreateTableCommand;
                await command.ExecuteNonQueryAsync(cancellationToken);
            }

        }

        protected override async Task DoRemoveTableAsync(string name, CancellationToken cancellationToken)
        {
            // Passes the name through TempTableName, so the DROP targets the same prefixed and
            // quoted name that DoAddTableAsync created.
            await ExecuteNonQuery($"drop table {TempTableName(name)}", cancellationToken);
        }

        /// <summary>
        /// When QuoteIdentifier returns the name unchanged, the plain prefixed name is used.
        /// Otherwise the whole prefixed name is quoted, so the ORA$PTT_ prefix sits inside the
        /// quotes along with the original name.
        /// </summary>
        private static string TempTableName(string name) =>
            IdentifierService.QuoteIdentifier(name) == name ? $"ORA$PTT_{name}" : IdentifierService.QuoteIdentifier($"ORA$PTT_{name}");

        /// <summary>
        /// Numbers are stored with six decimal places, Booleans as a single digit, and date-times
        /// as Oracle dates.
        /// </summary>
        private string GetSqlTypeString(BaseDataType type)
        {
            if (type == BaseDataType.Number)
                return "number(18,6)";
            if (type == BaseDataType.Boolean)
                return "number(1)";
            if (type == BaseDataType.DateTime)
                return "date";

            // Any other data type is stored as text of up to 4000 characters.
            return "varchar(4000)";

        }
    }
}
