using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public class PostgresEngine : SQLEngineBase
    {
        public static IdentifierService IdentifierService { get; } = new IdentifierService(QuoteMethod.DoubleQuotes,
            ("ALL ANALYSE ANALYZE AND ANY ARRAY AS ASC ASYMMETRIC AUTHORIZATION BINARY BOTH CASE CAST CHECK COLLATE COLLATION COLUMN " +
             "CONCURRENTLY CONSTRAINT CREATE CROSS CURRENT_CATALOG CURRENT_DATE CURRENT_ROLE CURRENT_SCHEMA CURRENT_TIME CURRENT_TIMESTAMP " +
             "CURRENT_USER DEFAULT DEFERRABLE DESC DISTINCT DO ELSE END EXCEPT FALSE FETCH FOR FOREIGN FREEZE FROM FULL GRANT GROUP HAVING " +
             "ILIKE IN INITIALLY INNER INTERSECT INTO IS ISNULL JOIN LATERAL LEADING LEFT LIKE LIMIT LOCALTIME LOCALTIMESTAMP NATURAL NOT " +
             "NOTNULL NULL OFFSET ON ONLY OR ORDER OUTER OVERLAPS PLACING PRIMARY REFERENCES RETURNING RIGHT SELECT SESSION_USER SIMILAR " +
             "SOME SYMMETRIC TABLE TABLESAMPLE THEN TO TRAILING TRUE UNION UNIQUE USER USING VARIADIC VERBOSE WHEN WHERE WINDOW WITH").Split(' '),
            "^[a-z_][a-z0-9_$]*$");

        public PostgresEngine(string connectionString) : base(connectionString)
        {
        }

        public override string DisplayName => new NpgsqlConnectionStringBuilder(ConnectionString).Database ?? "";

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new NpgsqlConnection(connectionString);
        }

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
                return "double precision";
            if (type == BaseDataType.Boolean)
                return "boolean";
            if (type == BaseDataType.DateTime)
                return "timestamp";
            return "text";
        }
    }
}
