using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Engines
{
    public class SQLiteEngine : SQLEngineBase
    {
        private readonly List<MethodInfo> boundFunctions = new List<MethodInfo>();

        public SQLiteEngine(string connectionString) : base(connectionString)
        {
        }

        public override string DisplayName => new SQLiteConnectionStringBuilder(ConnectionString).DataSource ?? "";

        public IEnumerable<MethodInfo> BoundFunctions => boundFunctions;

        private bool IsJulianDay => new SQLiteConnectionStringBuilder(ConnectionString).DateTimeFormat == SQLiteDateFormats.JulianDay;

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new SQLiteConnection(connectionString);
        }

        public override async Task ConnectAsync(CancellationToken cancellationToken)
        {
            await base.ConnectAsync(cancellationToken);
            var connection = (SQLiteConnection)Connection;

            connection.BindFunction(new SQLiteFunctionAttribute("NOCASE_INVARIANT", 2, FunctionType.Collation), new NoCaseInvariantCollation());
            foreach (var type in typeof(SQLiteEngine).Assembly.GetTypes())
            {
                var attribute = type.GetCustomAttribute<SQLiteFunctionAttribute>();
                if (attribute != null)
                    connection.BindFunction(attribute, (SQLiteFunction)Activator.CreateInstance(type));
            }

            connection.CreateModule(new TabularModule(Tables, ConnectionString));
            connection.CreateModule(new UnpivotModule());
            await ExecuteNonQuery("CREATE VIRTUAL TABLE temp.unpivot USING UnpivotModule", cancellationToken);
        }

        protected override async Task DoAddTableAsync(ITabular data, bool includeHiddenColumns, CancellationToken cancellationToken)
        {
            var name = SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(data.Name);
            await ExecuteNonQuery($"CREATE VIRTUAL TABLE temp.{name} USING {TabularModule.ModuleName}({name})", cancellationToken);
        }

        protected override async Task DoRemoveTableAsync(string name, CancellationToken cancellationToken)
        {
            await ExecuteNonQuery($"DROP TABLE temp.{SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(name)}", cancellationToken);
        }

        public async Task BindFunctionAsync(object target, MethodInfo method, CancellationToken cancellationToken)
        {
            var connection = (SQLiteConnection)Connection;
            if (method.GetCustomAttribute<SQLFuncTabularAttribute>() != null)
            {
                var module = new EnumerableModule(target, method, IsJulianDay);
                connection.CreateModule(module);
                await ExecuteNonQuery($"CREATE VIRTUAL TABLE temp.{SQLiteQuoteHelper.SQLiteIdentifierService.QuoteIdentifier(method.Name)} USING {module.Name}", cancellationToken);
            }
            else if (method.GetCustomAttribute<SQLFuncAttribute>() != null)
            {
                connection.BindFunction(new SQLiteFunctionAttribute(method.Name, method.GetParameters().Length, FunctionType.Scalar), new MethodFunction(target, method));
            }
            else
                throw new ArgumentException($"Method {method.Name} is not marked as an SQL function");
            boundFunctions.Add(method);
        }

        private class MethodFunction : SQLiteFunction
        {
            private readonly object target;
            private readonly MethodInfo method;

            public MethodFunction(object target, MethodInfo method)
            {
                this.target = target;
                this.method = method;
            }

            public override object Invoke(object[] args)
            {
                var parameters = method.GetParameters();
                var values = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    var type = parameters[i].ParameterType.FromNullable();
                    var value = args[i] == DBNull.Value ? null : args[i];
                    if (value == null || type.IsInstanceOfType(value))
                        values[i] = value;
                    else if (type == typeof(DateTime) && value is double julianDate)
                        values[i] = Helpers.JulianDateTime(julianDate);
                    else
                        values[i] = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                return method.Invoke(target, values);
            }
        }

        private class NoCaseInvariantCollation : SQLiteFunction
        {
            public override int Compare(string param1, string param2)
            {
                return string.Compare(param1, param2, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
