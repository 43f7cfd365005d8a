// Stand-in for Oracle's managed ADO.NET provider (Oracle.ManagedDataAccess for net48 is not served here): the connection
// string builder works; there is no Oracle Net client, so opening a connection fails with an OracleException, as it does
// when no Oracle database can be reached.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder()
        {
        }

        public OracleConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string DataSource
        {
            get => TryGetValue("Data Source", out var value) ? (string)value : "";
            set => this["Data Source"] = value;
        }

        public string UserID
        {
            get => TryGetValue("User Id", out var value) ? (string)value : "";
            set => this["User Id"] = value;
        }

        public string Password
        {
            get => TryGetValue("Password", out var value) ? (string)value : "";
            set => this["Password"] = value;
        }

        public bool Pooling
        {
            get => !TryGetValue("Pooling", out var value) || bool.Parse(value.ToString());
            set => this["Pooling"] = value;
        }
    }

    public class OracleConnection : DbConnection
    {
        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database => "";
        public override string DataSource => new OracleConnectionStringBuilder(ConnectionString).DataSource;
        public override string ServerVersion => "";
        public override ConnectionState State => ConnectionState.Closed;

        public override void Open()
        {
            throw new OracleException($"ORA-12541: Cannot connect to '{DataSource}': no Oracle Net client in this stand-in.");
        }

        public override void Close()
        {
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new OracleException("ORA-01012: not logged on");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new OracleException("ORA-01012: not logged on");
        }

        protected override DbCommand CreateDbCommand()
        {
            throw new OracleException("ORA-01012: not logged on");
        }
    }

    public class OracleParameter : DbParameter
    {
        public OracleParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.Object;
        }
    }

    public class OracleError
    {
        public OracleError(string message)
        {
            Message = message;
        }

        public string Message { get; }
        public int ParseErrorOffset { get; }
    }

    public class OracleErrorCollection : List<OracleError>
    {
    }

    public class OracleException : DbException
    {
        public OracleException(string message) : base(message)
        {
            Errors = new OracleErrorCollection { new OracleError(message) };
        }

        public OracleErrorCollection Errors { get; }
    }
}
