using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;
using Snowflake.Data.Client;

namespace RalneRa.Engines
{
    public class SnowflakeEngine : SQLEngineBase
    {
        public static IdentifierService IdentifierService { get; } = new IdentifierService(QuoteMethod.DoubleQuotes,
            ("ACCOUNT ALL ALTER AND ANY AS BETWEEN BY CASE CAST CHECK COLUMN CONNECT CONNECTION CONSTRAINT CREATE CROSS CURRENT CURRENT_DATE " +
             "CURRENT_TIME CURRENT_TIMESTAMP CURRENT_USER DATABASE DELETE DISTINCT DROP ELSE EXISTS FALSE FOLLOWING FOR FROM FULL GRANT GROUP " +
             "GSCLUSTER HAVING ILIKE IN INCREMENT INNER INSERT INTERSECT INTO IS ISSUE JOIN LATERAL LEFT LIKE LOCALTIME LOCALTIMESTAMP MINUS " +
             "NATURAL NOT NULL OF ON OR ORDER ORGANIZATION QUALIFY REGEXP REVOKE RIGHT RLIKE ROW ROWS SAMPLE SCHEMA SELECT SET SOME START " +
             "TABLE TABLESAMPLE THEN TO TRIGGER TRUE TRY_CAST UNION UNIQUE UPDATE USING VALUES VIEW WHEN WHENEVER WHERE WITH").Split(' '),
            "^[A-Za-z_][A-Za-z0-9_$]*$");

        public SnowflakeEngine(string connectionString) : base(connectionString)
        {
        }

        public override string DisplayName
        {
            get
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
                return builder.TryGetValue("account", out var account) ? account.ToString() : "";
            }
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new SnowflakeDbConnection { ConnectionString = connectionString };
        }

        protected override string GetParameterPlaceholder(int index) => "?";

        protected override string GetParameterName(int index) => (index + 1).ToString();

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
                return "BOOLEAN";
            if (type == BaseDataType.DateTime)
                return "TIMESTAMP_NTZ";
            return "VARCHAR";
        }
    }
}
