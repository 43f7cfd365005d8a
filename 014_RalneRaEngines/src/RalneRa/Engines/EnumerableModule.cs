/*
 * Exposes a method of a script object as a SQLite virtual table: the public instance properties of
 * the method's single generic return-type argument become visible columns, and the method's
 * parameters become HIDDEN columns after them. BestIndex encodes which constraints are equalities
 * into an index string, and Filter decodes it into a column-index to value map.
 * MethodTabularResult uses that map to invoke the method with the hidden-column values and to
 * filter rows on the visible-column values, caching both steps. Column reads the cursor's
 * snapshot, while Update writes through property setters by row position.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Engines
{
    /// <summary>
    /// Registered once per exposed method; the module and each table it creates share the same
    /// script object and MethodInfo.
    /// </summary>
    class EnumerableModule : SQLiteModule
    {
        public const string ModuleName  = "EnumerableModule";

        private readonly MethodInfo _mi;
        private readonly object _script;
        /// <summary>
        /// When true, DateTime values are returned as Julian day numbers (double); otherwise they
        /// are returned as sortable "s" strings.
        /// </summary>
        private readonly bool _isJulianDay;

        /// <summary>
        /// The module name is built from the method name plus six characters of a fresh GUID, so
        /// two modules for the same method get distinct names.
        /// </summary>
        public EnumerableModule(object script, MethodInfo mi, bool isJulianDay) : base($"ModuleName_{mi.Name}_{Guid.NewGuid().ToString().Substring(0, 6)}")
        {
            _script = script;
            _mi = mi;
            _isJulianDay = isJulianDay;
        }

        public override SQLiteErrorCode Begin(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Column numbers in constraints follow the declared schema: visible property columns
        /// first, then hidden parameter columns. Filter relies on this order.
        /// </summary>
        public override SQLiteErrorCode BestIndex(SQLiteVirtualTable table, SQLiteIndex index)
        {
            index.Outputs.IndexString = string.Empty;
            // A plan with any unusable constraint gets maximum cost and an empty index string, so
            // SQLite prefers a plan where every constraint can be passed in.
            if (index.Inputs.Constraints.All(c => c.usable == 1))
            {
                for (var i = 0; i < index.Outputs.ConstraintUsages.Count(); i++)
                {
                    var constraint = index.Inputs.Constraints.ElementAt(i);
                    // Equality constraints are omitted (omit = 1), so the module must enforce
                    // them: hidden-column values become method arguments, and visible-column
                    // values become row filters.
                    if (constraint.op == SQLiteIndexConstraintOp.EqualTo)
                    {
                        index.Outputs.ConstraintUsages.ElementAt(i).argvIndex = i + 1;
                        index.Outputs.ConstraintUsages.ElementAt(i).omit = 1;
                        index.Outputs.IndexString += $"{constraint.iColumn};";
                    }
                    else
                    {
                        // Non-equality values are still passed to Filter, but marked -1 so Filter
                        // ignores them; with omit = 0, SQLite re-checks them itself.
                        index.Outputs.ConstraintUsages.ElementAt(i).argvIndex = i + 1;
                        index.Outputs.ConstraintUsages.ElementAt(i).omit = 0;
                        index.Outputs.IndexString += $"{-1};";
                    }
                }
            }
            else
            {
                // IndexString is left empty here, so Filter receives no values and parses no
                // indices.
                index.Outputs.IndexNumber = -1;
                index.Outputs.EstimatedCost = double.MaxValue;
            }
            return SQLiteErrorCode.Ok;
        }
        public override SQLiteErrorCode Close(SQLiteVirtualTableCursor cursor)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Indexes below Columns.Count read the cursor's snapshot matrix; higher indexes are hidden
        /// columns and return the converted argument that was passed to the method, e.g. with 2
        /// properties, index 2 is the first parameter.
        /// </summary>
        public override SQLiteErrorCode Column(SQLiteVirtualTableCursor cursor, SQLiteContext context, int index)
        {
            var rc = cursor as ResultCursor;
            var table = rc.Result as MethodTabularResult;
            object val;

            if (index < table.Columns.Count)
                val = table[rc.CurrentIndex, index];
            else
                val = table.ParameterValuesArray[index - table.Columns.Count()];

            if (val == null)
            {
                context.SetNull();
                return SQLiteErrorCode.Ok;
            }

            // Unsigned values are reinterpreted, not range-checked, so 4294967295u is returned as
            // -1. Decimal and float become double, and any unlisted type falls back to ToString().
            if (val is bool) context.SetInt((bool) val ? 1 : 0);
            else if (val is int) context.SetInt((int) val);
            else if (val is short) context.SetInt((short) val);
            else if (val is long) context.SetInt64((long) val);
            else if (val is uint) context.SetInt((int) (uint) val);
            else if (val is ushort) context.SetInt((ushort) val);
            else if (val is ulong) context.SetInt64((long) (ulong) val);
            else if (val is DateTime dt)
            {
                if (_isJulianDay) context.SetDouble(dt.ToJulianDateTime());
                else context.SetString(dt.ToString("s"));
            }
            else if (val is double || val is decimal || val is float) context.SetDouble(Convert.ToDouble(val));
            else context.SetString(val.ToString());

            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Commits only on the table's most recent raw method result, and only when that result
        /// implements ICommittable.
        /// </summary>
        public override SQLiteErrorCode Commit(SQLiteVirtualTable table)
        {
            var script = table as MethodTabularResult;
            script.Commit();
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Connecting does the same as creating, so each connection gets a new MethodTabularResult
        /// with empty caches.
        /// </summary>
        public override SQLiteErrorCode Connect(SQLiteConnection connection, IntPtr pClientData,
            string[] arguments, ref SQLiteVirtualTable table, ref string error)
        {
            return Create(connection, pClientData, arguments, ref table, ref error);
        }

        /// <summary>
        /// The table object is built before the schema is declared; the schema's column order must
        /// match the getter order in MethodTabularResult.
        /// </summary>
        public override SQLiteErrorCode Create(SQLiteConnection connection, IntPtr pClientData, string[] arguments, 
            ref SQLiteVirtualTable table, ref string error)
        {
            var result = new MethodTabularResult(_script, _mi);
            table = result;
            DeclareTable(connection, GetTableCreationCommand(), ref error);

            error = string.Empty;
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Destroy(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Disconnect(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Count is the row count of the snapshot taken by the last Filter call, so a cursor that
        /// has not been filtered holds zero rows.
        /// </summary>
        public override bool Eof(SQLiteVirtualTableCursor cursor)
        {
            var rc = cursor as ResultCursor;
            return rc.CurrentIndex >= rc.Count;
        }

        /// <summary>
        /// Each filter call re-initializes the shared table object and then stores a shallow
        /// snapshot in the cursor, so later Filter calls through other cursors on the same table do
        /// not change the rows this cursor reads.
        /// </summary>
        public override SQLiteErrorCode Filter(SQLiteVirtualTableCursor cursor,
            int indexNumber, string indexString, SQLiteValue[] values)
        {
            var results = cursor as ResultCursor;
            var rt = cursor.Table as MethodTabularResult;

            // Entries are in constraint order, matching the order of the values; for example,
            // "2;-1;0;" maps values[0] to hidden column 2, drops values[1], and maps values[2] to
            // column 0.
            var pargetterIndices =
                indexString.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries)
                           .Select(iStr => int.Parse(iStr))
                           .ToArray();

            var parameters = new Dictionary<int, object>();

            for (var i = 0; i < values.Length; i++)
            {
                var v = values[i];
                // Persist is called before Value is read, so the value remains readable after this
                // callback, since the map may be kept in the caches.
                v.Persist();
                var iv = pargetterIndices[i];
                if(iv != -1)
                    parameters[iv] = v.Value;
            }

            try
            {
                rt.InitializeData(parameters);
                results.Result = rt.Snapshot();
                
                results.Count = rt.ItemCount;
                results.CurrentIndex = 0;

                return SQLiteErrorCode.Ok;
            }
            catch (Exception e)
            {
                // Errors from the reflected call, from parameter conversion, or from filtering are
                // rethrown with the method name added; the original error is kept as the inner
                // exception.
                throw new Exception($"Error while executing function '{_mi.Name}'. Message: {e.Message}", e);
            }
        }

        public override bool FindFunction(SQLiteVirtualTable table, int argumentCount, string name,
            ref SQLiteFunction function, ref IntPtr pClientData)
        {
            return false;
        }

        public override SQLiteErrorCode Next(SQLiteVirtualTableCursor cursor)
        {
            (cursor as ResultCursor).CurrentIndex++;
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// Opening a cursor clears every cache on the table, so cached results only last for
        /// repeated Filter calls, such as the inner loop of a join, until the next Open.
        /// </summary>
        public override SQLiteErrorCode Open(SQLiteVirtualTable table, ref SQLiteVirtualTableCursor cursor)
        {
            cursor = new ResultCursor(table);
            (table as MethodTabularResult).InitExecutionCache();
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Release(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode Rename(SQLiteVirtualTable table, string newName)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode Rollback(SQLiteVirtualTable table)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode RollbackTo(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The rowid is the row's position in the filtered result, which is the same index Update
        /// passes to the table indexer.
        /// </summary>
        public override SQLiteErrorCode RowId(SQLiteVirtualTableCursor cursor, ref long rowId)
        {
            rowId = (cursor as ResultCursor).CurrentIndex;
            return SQLiteErrorCode.Ok;
        }

        public override SQLiteErrorCode Savepoint(SQLiteVirtualTable table, int savepoint)
        {
            throw new NotSupportedException();
        }

        public override SQLiteErrorCode Sync(SQLiteVirtualTable table)
        {
            return SQLiteErrorCode.Ok;
        }

        /// <summary>
        /// SQLite passes the old rowid in values[0], the new rowid in values[1], and the column
        /// values from values[2] on. Only updates of existing rows are accepted.
        /// </summary>
        public override SQLiteErrorCode Update(SQLiteVirtualTable table, SQLiteValue[] values, ref long rowId)
        {
            values.ToList().ForEach(v => v.Persist());

            // An empty argument array means a delete.
            if (values.Count() == 0)
                throw new InvalidOperationException("Delete not supported for cells");

            // A null old rowid means an insert.
            if (values.First().Value == DBNull.Value)
                throw new InvalidOperationException("Insert not supported for cells");

            rowId = (int) Convert.ChangeType(values.First().Value, typeof(int));

            var tb = table as MethodTabularResult;

            // Only visible columns are written; values for hidden parameter columns are ignored.
            // Each write goes through the property setter on the object at that row of the table's
            // filtered array.
            for (int i = 0; i < tb.Columns.Count; i++)
            {
                var val = values[i + 2].Value;
                if (val == DBNull.Value) val = null;
                tb[(int) rowId, i] = val; 
            }

            return SQLiteErrorCode.Ok;
        }



        /// <summary>
        /// Builds a CREATE TABLE statement named after the method, e.g. "CREATE TABLE Foo([A]
        /// type,[x] HIDDEN type);", with the SQL type text chosen by TabularModule for each
        /// property or parameter type.
        /// </summary>
        protected string GetTableCreationCommand()
        {
            var sb = new StringBuilder();

            var allParameterNames = new List<string>();
            // Result columns
            foreach (var prop in _mi.ReturnType.GetGenericArguments().Single().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                sb.Append("[" + prop.Name + "] " + TabularModule.GetSqlTypeString(BaseDataType.FromBcl(prop.PropertyType)) + ",");
                allParameterNames.Add(prop.Name);
            }

            // Hidden argument columns
            foreach (var parameterInfo in _mi.GetParameters())
            {
                // Asks NumberedStringHelper for a column name, passing the pattern name_in{0} and
                // the property names collected so far; parameter names are not added to that list.
                var parameterName = NumberedStringHelper.Next(parameterInfo.Name, parameterInfo.Name + "_in{0}", allParameterNames, false);
                sb.AppendFormat("[" + parameterName + "] HIDDEN " + TabularModule.GetSqlTypeString(BaseDataType.FromBcl(parameterInfo.ParameterType)) + ",");
            }
            // Drops the trailing comma. If there are no properties and no parameters, the column
            // list is empty.
            if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
            return "CREATE TABLE " + _mi.Name + "(" + sb + ");";
        }


        /// <summary>
        /// Represents a 2-dimensional array like result
        /// </summary>

        internal class MethodTabularResult : SQLiteVirtualTable
        {
            private readonly object _script;
            private readonly MethodInfo _mi;

            /// <summary>
            /// The most recent result returned by the method, kept so that Commit can reach it.
            /// </summary>
            IEnumerable<object> _rawResult;

            /// <summary>
            /// The materialized method result for the current set of hidden-column arguments,
            /// before row filtering.
            /// </summary>
            object[] _resultsArray;
            /// <summary>
            /// Result objects that survived the visible-column equality filters; row indexes used
            /// by the indexer and Update refer to this array.
            /// </summary>
            object[] _filteredArray;
            
            /// <summary>
            /// Property values of _filteredArray laid out as [row, column], read by Column.
            /// </summary>
            object[,] _data;


            /// <summary>
            /// One entry per visible column, in the same order as Columns.
            /// </summary>
            private readonly List<Func<object, object>> _getters;
            private readonly List<Action<object, object>> _setters;

            /// <summary>
            /// The converted arguments actually passed to the method, in parameter order.
            /// </summary>
            private List<object> _actalParameters;

            /// <summary>
            /// Does nothing unless the raw result object implements ICommittable.
            /// </summary>
            public void Commit()
            {
                if (_rawResult is ICommittable committable)
                    committable.Commit();
            }

            public void InitExecutionCache()
            {
                _cachedData.Clear();
                _cachedFiltered.Clear();
                _cachedParameters.Clear();
                _cachedCallParameters.Clear();
                _cachedResults.Clear();
            }

            /// <summary>
            /// The three caches keyed by the full constraint map (data, filtered rows, arguments)
            /// are separate from the two keyed only by hidden-column constraints (results, call
            /// arguments), so one method call can serve several visible-column filters.
            /// </summary>
            private readonly Dictionary<string, object[]> _cachedResults = new Dictionary<string, object[]>();
            private readonly Dictionary<string, object[,]> _cachedData = new Dictionary<string, object[,]>();
            private readonly Dictionary<string, object[]> _cachedFiltered = new Dictionary<string, object[]>();
            private readonly Dictionary<string, List<object>> _cachedParameters = new Dictionary<string, List<object>>();
            private readonly Dictionary<string, List<object>> _cachedCallParameters = new Dictionary<string, List<object>>();

            public MethodTabularResult(object script, MethodInfo mi) : base(null)
            {
                
                _script = script;
                _mi = mi;

                var returnTypeItem = _mi.ReturnType.GetGenericArguments().Single();
                var properties = returnTypeItem.GetProperties(BindingFlags.Public | BindingFlags.Instance);

                Columns = properties.Select(pi => pi.Name).ToList();

                // Each getter is a compiled expression that casts the object to the item type,
                // reads the property, and boxes the result, so per-row reads avoid reflection.
                _getters = properties.Select(pi =>
                {
                    var param = Expression.Parameter(typeof(object));
                    return Expression.Lambda(
                        Expression.Convert(
                            Expression.Property(Expression.Convert(param, returnTypeItem), pi),
                            typeof(object)), param).Compile() as Func<object, object>;
                }).ToList();

                // Setters convert the value to the property type with Convert.ChangeType;
                // properties without a setter get a no-op, so updating such a column silently does
                // nothing.
                _setters = properties.Select(pi =>
                {
                    if (pi.SetMethod != null)
                        return new Action<object, object>((target, val) => pi.SetValue(target, Convert.ChangeType(val, pi.PropertyType)));
                    else
                        return new Action<object, object>((target, val) => { });
                }).ToList();

            }

            /// <summary>
            /// Number of rows in the current data matrix; this is only valid after InitializeData
            /// has run.
            /// </summary>
            public int ItemCount => _data.GetLength(0);

            public object this[int row, int col]
            {
                get { return _data[row, col]; }
                // The write goes to the underlying object only; _data and the cached matrices keep
                // the values they were built with.
                set
                {
                    _setters[col](_filteredArray[row], value);
                }
            }

            public List<string> Columns { get; }

            /// <summary>
            /// A shallow copy: the arrays and cache dictionaries are shared, but the field
            /// references are frozen at the moment of the copy.
            /// </summary>
            public MethodTabularResult Snapshot() => (MethodTabularResult)MemberwiseClone();

            /// <summary>
            /// Keys are schema column indexes. Indexes at or above the getter count are hidden
            /// parameter columns and below it are visible columns; e.g. with 2 properties, {2: 5,
            /// 0: "a"} calls the method with x = 5 and keeps only rows whose first property equals
            /// "a".
            /// </summary>
            public virtual void InitializeData(Dictionary<int, object> parameters)
            {
                // The JSON of the whole map serves as the cache key; dictionary order follows
                // constraint order, so the same constraints listed in a different order produce a
                // different key.
                var currentHash = JsonConvert.SerializeObject(parameters);

                if (_cachedData.ContainsKey(currentHash))
                {
                    _data = _cachedData[currentHash];
                    _filteredArray = _cachedFiltered[currentHash];
                    _actalParameters = _cachedParameters[currentHash];
                }
                else
                {
                    // The key covers only the hidden-column arguments, so it identifies a single
                    // method invocation regardless of any visible-column filters.
                    var partialHash = JsonConvert.SerializeObject(parameters.Where(kvp => kvp.Key >= _getters.Count()));

                    if (_cachedResults.ContainsKey(partialHash))
                    {
                        _resultsArray = _cachedResults[partialHash];
                        _actalParameters = _cachedCallParameters[partialHash];
                    }
                    else
                    {
                        var paramterIndices = _mi.GetParameters();

                        _actalParameters = new List<object>();
                        for (int i = 0; i < paramterIndices.Count(); i++)
                        {
                            var parameterInfo = paramterIndices[i];

                            // Parameter i corresponds to the schema column placed after all
                            // property columns.
                            var hiddenParIdx = i + _getters.Count;

                            object val;

                            // Parameters without a constraint get their declared default value;
                            // for a parameter that declares no default, reflection returns
                            // DBNull.Value, which is then passed through AdjustParameter.
                            if (parameters.ContainsKey(hiddenParIdx))
                                val = parameters[hiddenParIdx];
                            else
                                val = paramterIndices[i].DefaultValue;

                            _actalParameters.Add(AdjustParameter(parameterInfo.Name, val, parameterInfo.ParameterType));   
                        }

                        // The result must be castable to IEnumerable<object>; it is fully
                        // enumerated at once with ToArray and cached.
                        _rawResult = (IEnumerable<object>)_mi.Invoke(_script, _actalParameters.ToArray());
                        _resultsArray = _cachedResults[partialHash] = _rawResult.ToArray();
                        _cachedCallParameters[partialHash] = _actalParameters;
                    }

                    IEnumerable<object> filteredResults = _resultsArray;

                    // Each visible-column constraint narrows the rows further, and the ToArray
                    // inside the loop evaluates each filter before the loop variable moves on.
                    foreach (var parameter in parameters.Where(kvp => kvp.Key < _getters.Count()))
                    {
                        filteredResults = filteredResults.Where(d =>
                        {
                            var left = _getters[parameter.Key](d);
                            var right = parameter.Value;

                            return TestAreEquals(left, right);
                        }).ToArray();
                    }

                    _filteredArray = filteredResults.ToArray();
                    _cachedFiltered[currentHash] = _filteredArray;
                    _cachedParameters[currentHash] = _actalParameters;

                    // Builds the matrix column by column; with zero matching rows, it has a length
                    // of 0 and Eof is immediately true.
                    _data = _cachedData[currentHash] = new object[_filteredArray.Length, _getters.Count];
                    for (int j = 0; j < _getters.Count; j++)
                    {
                        var getter = _getters[j];
                        for (int i = 0; i < _filteredArray.Length; i++)
                            _data[i, j] = getter(_filteredArray[i]);
                    }
                }

                // Hidden-column reads in Column use this array, so they return the converted
                // arguments, not the raw constraint values.
                ParameterValuesArray = _actalParameters.ToArray();
                
                
            }

            /// <summary>
            /// Tries direct equality first; if that fails, it converts right to left's type, and if
            /// that conversion throws, it converts left to right's type. For example, a long 5 from
            /// SQLite matches an int property 5 through the first conversion. Null matches only
            /// null.
            /// </summary>
            private static bool TestAreEquals(object left, object right)
            {
                if (Equals(left, right)) return true;
                if (left == null || right == null) return false;
                try
                {
                    return Equals(left, Convert.ChangeType(right, left.GetType()));
                }
                catch
                {
                    try
                    {
                        return Equals(Convert.ChangeType(left, right.GetType()), right);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// DateTime parameters also accept a double Julian day number or an invariant-culture
            /// date string. All other values go through Convert.ChangeType, and any failure is
            /// reported as an ArgumentException that names the parameter.
            /// </summary>
            private object AdjustParameter(string name, object v, Type parameterType)
            {
                try
                {
                    if (parameterType == typeof(DateTime))
                    {
                        if (v is double julian)
                            return Helpers.JulianDateTime(julian);

                        if (v is string str)
                            return DateTime.Parse(str, CultureInfo.InvariantCulture);
                    }
                    return Convert.ChangeType(v, parameterType);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException($"Error passing parameter '{name}', {ex.Message}", ex);
                }
            }

            public object[] ParameterValuesArray { get; private set; }

        }
    }

    /// <summary>
    /// Holds the cursor's position and the table snapshot taken by Filter; rows run from 0 up to
    /// Count minus 1.
    /// </summary>
    internal class ResultCursor : SQLiteVirtualTableCursor
    {
        public int Count { get; set; }
        public int CurrentIndex { get; set; }
        public SQLiteVirtualTable Result { get; set; }

        public ResultCursor(SQLiteVirtualTable table) : base(table)
        {
        }
    }


}
