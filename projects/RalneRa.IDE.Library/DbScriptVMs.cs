using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using Npgsql;
using RalneRa.ProjectSystem;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;

namespace RalneRa.UI.Dialogs.Connect.ScriptBuilders
{
    public class SQLiteScriptVM(SQLiteScript script) : DbScriptVM(script)
    {
        protected override ICustomEditor CreateConnectionStringVM() => new DbConStrVM<SQLiteConnectionStringBuilder>("Data Source", null, null, null, null);
    }

    public class MsSQLScriptVM(MsSQLScript script) : DbScriptVM(script)
    {
        protected override ICustomEditor CreateConnectionStringVM() => new DbConStrVM<SqlConnectionStringBuilder>("Data Source", null, "Initial Catalog", "User ID", "Password");
    }

    public class PostgreScriptVM(PostgreSQLScript script) : DbScriptVM(script)
    {
        protected override ICustomEditor CreateConnectionStringVM() => new DbConStrVM<NpgsqlConnectionStringBuilder>("Host", "Port", "Database", "Username", "Password");
    }

    public class MySQLScriptVM(MySQLScript script) : DbScriptVM(script)
    {
        protected override ICustomEditor CreateConnectionStringVM() => new DbConStrVM<MySqlConnectionStringBuilder>("Server", "Port", "Database", "User Id", "Password");
    }

    public class OdbcScriptVM(OdbcScript script) : DbScriptVM(script)
    {
        protected override ICustomEditor CreateConnectionStringVM() => new DbConStrVM<OdbcConnectionStringBuilder>("Dsn", null, null, "UID", "PWD");
    }

    /// <summary>
    /// The usual parts of a provider's connection string, edited under the provider's keywords; a part the provider has no keyword
    /// for (null) is not editable.
    /// </summary>
    class DbConStrVM<T>(string dataSourceKey, string portKey, string databaseKey, string userKey, string passwordKey) : ConnectionStringEditorVMBase<T>
        where T : DbConnectionStringBuilder
    {
        public bool HasPort => portKey != null;
        public bool HasDatabase => databaseKey != null;
        public bool HasCredentials => userKey != null;

        [Editable]
        [Order(1)]
        [Category("Connection")]
        [System.ComponentModel.Description("The server, or the database file, or the ODBC data source name.")]
        public string DataSource { get => Get(dataSourceKey); set => Set(dataSourceKey, value); }

        [Editable(When = nameof(HasPort))]
        [Order(2)]
        [Category("Connection")]
        public int? Port { get => int.TryParse(Get(portKey), out var port) ? port : null; set => Set(portKey, value); }

        [Editable(When = nameof(HasDatabase))]
        [Order(3)]
        [Category("Connection")]
        public string Database { get => Get(databaseKey); set => Set(databaseKey, value); }

        [Editable(When = nameof(HasCredentials))]
        [Order(101)]
        [Category("Credentials")]
        public string UserName { get => Get(userKey); set => Set(userKey, value); }

        [Editable(When = nameof(HasCredentials))]
        [Order(102)]
        [Category("Credentials")]
        public string Password { get => Get(passwordKey); set => Set(passwordKey, value); }

        private string Get(string key) => key != null && Builder.TryGetValue(key, out var value) ? Convert.ToString(value) : null;

        private void Set(string key, object value, [CallerMemberName] string property = null)
        {
            if (value == null || value as string == "")
                Builder.Remove(key);
            else
                Builder[key] = value;
            OnPropertyChanged(property);
        }
    }
}
