using System.Data.Common;
using System.Data.Odbc;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public class OdbcEngine : SQLEngineBase
    {
        public static IdentifierService IdentifierService { get; } = new IdentifierService(QuoteMethod.DoubleQuotes,
            ("ABSOLUTE ACTION ADD ALL ALLOCATE ALTER AND ANY ARE AS ASC ASSERTION AT AUTHORIZATION AVG BEGIN BETWEEN BIT BIT_LENGTH BOTH BY " +
             "CASCADE CASCADED CASE CAST CATALOG CHAR CHARACTER CHAR_LENGTH CHARACTER_LENGTH CHECK CLOSE COALESCE COLLATE COLLATION COLUMN " +
             "COMMIT CONNECT CONNECTION CONSTRAINT CONSTRAINTS CONTINUE CONVERT CORRESPONDING COUNT CREATE CROSS CURRENT CURRENT_DATE " +
             "CURRENT_TIME CURRENT_TIMESTAMP CURRENT_USER CURSOR DATE DAY DEALLOCATE DEC DECIMAL DECLARE DEFAULT DEFERRABLE DEFERRED DELETE " +
             "DESC DESCRIBE DESCRIPTOR DIAGNOSTICS DISCONNECT DISTINCT DOMAIN DOUBLE DROP ELSE END ESCAPE EXCEPT EXCEPTION EXEC EXECUTE EXISTS " +
             "EXTERNAL EXTRACT FALSE FETCH FIRST FLOAT FOR FOREIGN FOUND FROM FULL GET GLOBAL GO GOTO GRANT GROUP HAVING HOUR IDENTITY " +
             "IMMEDIATE IN INDICATOR INITIALLY INNER INPUT INSENSITIVE INSERT INT INTEGER INTERSECT INTERVAL INTO IS ISOLATION JOIN KEY " +
             "LANGUAGE LAST LEADING LEFT LEVEL LIKE LOCAL LOWER MATCH MAX MIN MINUTE MODULE MONTH NAMES NATIONAL NATURAL NCHAR NEXT NO NOT " +
             "NULL NULLIF NUMERIC OCTET_LENGTH OF ON ONLY OPEN OPTION OR ORDER OUTER OUTPUT OVERLAPS PAD PARTIAL POSITION PRECISION PREPARE " +
             "PRESERVE PRIMARY PRIOR PRIVILEGES PROCEDURE PUBLIC READ REAL REFERENCES RELATIVE RESTRICT REVOKE RIGHT ROLLBACK ROWS SCHEMA " +
             "SCROLL SECOND SECTION SELECT SESSION SESSION_USER SET SIZE SMALLINT SOME SPACE SQL SQLCODE SQLERROR SQLSTATE SUBSTRING SUM " +
             "SYSTEM_USER TABLE TEMPORARY THEN TIME TIMESTAMP TIMEZONE_HOUR TIMEZONE_MINUTE TO TRAILING TRANSACTION TRANSLATE TRANSLATION " +
             "TRIM TRUE UNION UNIQUE UNKNOWN UPDATE UPPER USAGE USER USING VALUE VALUES VARCHAR VARYING VIEW WHEN WHENEVER WHERE WITH WORK " +
             "WRITE YEAR ZONE").Split(' '),
            "^[A-Za-z_][A-Za-z0-9_]*$");

        public OdbcEngine(string connectionString) : base(connectionString)
        {
        }

        public override string DisplayName
        {
            get
            {
                var builder = new OdbcConnectionStringBuilder(ConnectionString);
                return string.IsNullOrEmpty(builder.Dsn) ? builder.Driver : builder.Dsn;
            }
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new OdbcConnection(connectionString);
        }

        protected override string GetParameterPlaceholder(int index) => "?";

        protected override string GetParameterName(int index) => "p" + index;

        protected override Task DoAddTableAsync(ITabular data, bool includeHiddenColumns, CancellationToken cancellationToken)
        {
            return CreateTableAsync("CREATE TEMPORARY TABLE", IdentifierService.QuoteIdentifier(data.Name), data, includeHiddenColumns, IdentifierService, GetSqlTypeString, cancellationToken);
        }

        protected override Task DoRemoveTableAsync(string name, CancellationToken cancellationToken)
        {
            return ExecuteNonQuery($"DROP TABLE {IdentifierService.QuoteIdentifier(name)}", cancellationToken);
        }

        private static string GetSqlTypeString(BaseDataType type)
        {
            if (type == BaseDataType.Number)
                return "FLOAT";
            if (type == BaseDataType.Boolean)
                return "SMALLINT";
            if (type == BaseDataType.DateTime)
                return "TIMESTAMP";
            return "VARCHAR(4000)";
        }
    }
}
