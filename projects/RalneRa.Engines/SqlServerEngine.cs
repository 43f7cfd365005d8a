using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public class SqlServerEngine : SQLEngineBase
    {
        public SqlServerEngine(string connectionString) : base(connectionString)
        {
        }

        public override string DisplayName => new SqlConnectionStringBuilder(ConnectionString).DataSource ?? "";

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        protected override Task DoAddTableAsync(ITabular data, bool includeHiddenColumns, CancellationToken cancellationToken)
        {
            return CreateTableAsync("CREATE TABLE", SqlServerIdentifierService.Instance.QuoteIdentifier("#" + data.Name), data, includeHiddenColumns, SqlServerIdentifierService.Instance, GetSqlTypeString, cancellationToken);
        }

        protected override Task DoRemoveTableAsync(string name, CancellationToken cancellationToken)
        {
            return ExecuteNonQuery($"DROP TABLE {SqlServerIdentifierService.Instance.QuoteIdentifier("#" + name)}", cancellationToken);
        }

        private static string GetSqlTypeString(BaseDataType type)
        {
            if (type == BaseDataType.Number)
                return "float";
            if (type == BaseDataType.Boolean)
                return "bit";
            if (type == BaseDataType.DateTime)
                return "datetime2";
            return "nvarchar(max)";
        }
    }
}
