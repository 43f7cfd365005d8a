using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public abstract class SQLEngineBase : IEngine
    {
        private readonly Dictionary<string, IVariable> variables = new Dictionary<string, IVariable>();

        protected SQLEngineBase(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }

        public abstract string DisplayName { get; }

        public DbConnection Connection { get; private set; }

        public bool IsConnected => Connection?.State == ConnectionState.Open;

        public event EventHandler Disconnected;

        public bool IncludeHiddenColumns { get; set; }

        public Dictionary<string, ITabular> Tables { get; } = new Dictionary<string, ITabular>();

        public IReadOnlyCollection<IVariable> Variables => variables.Values;

        protected abstract DbConnection CreateConnection(string connectionString);

        protected abstract Task DoAddTableAsync(ITabular data, bool includeHiddenColumns, CancellationToken cancellationToken);

        protected abstract Task DoRemoveTableAsync(string name, CancellationToken cancellationToken);

        protected virtual string GetParameterPlaceholder(int index) => "@p" + index;

        protected virtual string GetParameterName(int index) => "@p" + index;

        public virtual async Task ConnectAsync(CancellationToken cancellationToken)
        {
            Connection = CreateConnection(ConnectionString);
            await Connection.OpenAsync(cancellationToken);
        }

        public virtual void Disconnect()
        {
            if (Connection == null)
                return;
            Connection.Close();
            Connection.Dispose();
            Connection = null;
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        public async Task AddTableAsync(ITabular data, CancellationToken cancellationToken)
        {
            if (Tables.ContainsKey(data.Name))
                await RemoveTableAsync(data.Name, cancellationToken);
            Tables[data.Name] = data;
            try
            {
                await DoAddTableAsync(data, IncludeHiddenColumns, cancellationToken);
            }
            catch
            {
                Tables.Remove(data.Name);
                try { await DoRemoveTableAsync(data.Name, CancellationToken.None); } catch { }
                throw;
            }
        }

        public async Task RemoveTableAsync(string name, CancellationToken cancellationToken)
        {
            await DoRemoveTableAsync(name, cancellationToken);
            Tables.Remove(name);
        }

        public IVariable GetVariable(string name) => variables.TryGetValue(name, out var variable) ? variable : null;

        public void SetVariable(IVariable variable) => variables[variable.Name] = variable;

        public void RemoveVariable(string variableName) => variables.Remove(variableName);

        public async Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
        {
            using (var command = Connection.CreateCommand())
            {
                command.CommandText = query;
                foreach (var variable in variables.Values.Where(v => query.IndexOf(v.Name, StringComparison.OrdinalIgnoreCase) >= 0))
                    command.Parameters.Add(CreateParameter(command, variable.Name, variable.Value));

                using (var reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    var result = new TabularDbReader(reader);
                    result.Columns.Count.ToString();
                    result.Rows.Count.ToString();
                    return result;
                }
            }
        }

        protected async Task ExecuteNonQuery(string sql, CancellationToken cancellationToken)
        {
            using (var command = Connection.CreateCommand())
            {
                command.CommandText = sql;
                await command.ExecuteNonQueryAsync(cancellationToken);
            }
        }

        protected async Task CreateTableAsync(string createTableStatement, string quotedTableName, ITabular data, bool includeHiddenColumns,
            IdentifierService identifierService, Func<BaseDataType, string> sqlTypeName, CancellationToken cancellationToken)
        {
            data = data.WithAutoDetectedTypes();
            var columns = data.Columns.Where(c => includeHiddenColumns || !c.IsHidden).ToArray();
            await ExecuteNonQuery($"{createTableStatement} {quotedTableName} ({string.Join(", ", columns.Select(c => identifierService.QuoteIdentifier(c.Name) + " " + sqlTypeName(c.DataType)))})", cancellationToken);

            var rowsPerBatch = Math.Max(1, Math.Min(1000, 2000 / Math.Max(1, columns.Length)));
            var insert = $"INSERT INTO {quotedTableName} ({string.Join(", ", columns.Select(c => identifierService.QuoteIdentifier(c.Name)))}) VALUES ";
            foreach (var batch in data.Rows.Select((row, i) => new { row, i }).GroupBy(x => x.i / rowsPerBatch, x => x.row))
            {
                using (var command = Connection.CreateCommand())
                {
                    var sql = new StringBuilder(insert);
                    foreach (var row in batch)
                    {
                        sql.Append(sql.Length > insert.Length ? ", (" : "(");
                        for (int j = 0; j < columns.Length; j++)
                        {
                            var index = command.Parameters.Count;
                            var value = row[columns[j]];
                            if (value != null && (columns[j].DataType == BaseDataType.Text || columns[j].DataType == BaseDataType.Any))
                                value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                            command.Parameters.Add(CreateParameter(command, GetParameterName(index), value));
                            sql.Append(j == 0 ? "" : ", ").Append(GetParameterPlaceholder(index));
                        }
                        sql.Append(")");
                    }
                    command.CommandText = sql.ToString();
                    await command.ExecuteNonQueryAsync(cancellationToken);
                }
            }
        }

        private static DbParameter CreateParameter(DbCommand command, string name, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        public virtual void Dispose()
        {
            Disconnect();
        }
    }
}
