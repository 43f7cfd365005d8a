using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using RalneRa.Engines;

namespace RalneRa.ProjectSystem
{
    /// <summary>
    /// The functions of the SQLite engine, its built-in ones and those RalneRa adds to every connection, for the catalog of the SQLite scripts.
    /// </summary>
    public static class FuncCatalogHelper
    {
        private const string Category = "RalneRa";

        private static readonly FunctionScalar[] customFunctions = typeof(SQLiteEngine).Assembly.GetTypes()
            .Select(t => t.GetCustomAttribute<SQLiteFunctionAttribute>())
            .Where(a => a != null && a.FuncType != FunctionType.Collation)
            .Select(a => new FunctionScalar("", a.Name, GetParameters(a.Arguments), new ColumnInfo("result", "any"))
            {
                IsAggregate = a.FuncType == FunctionType.Aggregate,
                Category = Category
            })
            .ToArray();

        private static readonly FunctionScalar[] builtInFunctions = GetBuiltInFunctions();

        private static readonly FunctionTabular[] customTabularFunctions =
        {
            new FunctionTabular("", "unpivot", new[] { new ParameterInfo("name1", "any"), new ParameterInfo("value1", "any"), new ParameterInfo("...", "any") { Optional = true } },
                new[] { new ColumnInfo("name", "any"), new ColumnInfo("value", "any") })
            {
                Category = Category
            }
        };

        public static IEnumerable<FunctionScalar> GetCustomFunctionNodes() => customFunctions.Concat(builtInFunctions);

        public static IEnumerable<FunctionTabular> GetCustomTabularFunctions() => customTabularFunctions;

        private static FunctionScalar[] GetBuiltInFunctions()
        {
            using var connection = new SQLiteConnection("Data Source=:memory:");
            connection.Open();
            using var command = new SQLiteCommand("select name, case when min(narg) < 0 then -1 else max(narg) end, max(type <> 's') from pragma_function_list where builtin group by name", connection);
            using var reader = command.ExecuteReader();
            var functions = new List<FunctionScalar>();
            while (reader.Read())
                functions.Add(new FunctionScalar("", reader.GetString(0), GetParameters(reader.GetInt32(1)), new ColumnInfo("result", "any")) { IsAggregate = reader.GetInt32(2) == 1 });
            return functions.ToArray();
        }

        private static ParameterInfo[] GetParameters(int arguments) => arguments < 0
            ? new[] { new ParameterInfo("...", "any") { Optional = true } }
            : Enumerable.Range(1, arguments).Select(i => new ParameterInfo($"arg{i}", "any")).ToArray();
    }
}
