/*
 * Registers SQLite user functions through SQLiteFunction attributes: string comparison and
 * joining, date and time conversion and part extraction, composite formatting, a positional
 * aggregate, and great-circle distance. Most date functions pass their first argument to
 * DatetimeConversionHelper.GetDate, which turns it into a DateTime and then applies a per-function
 * lambda. Many scalar functions catch their own failures and return the caught exception object as
 * the function result instead of rethrowing it. ElementAt is the exception: it keeps state across
 * rows and rethrows. FuncParamHelper checks an argument array against expected types and reports
 * the first mismatch.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Data.SQLite;

using RalneRa.Tools;

namespace RalneRa.Engines
{
    #region Compare

    /// <summary>
    /// Arguments = -1 accepts any argument count. Only the first two values are compared, as
    /// strings with ordinal rules. For example, Compare('abc','ABC') is true, but
    /// Compare('abc','ABC',0) is false because Convert.ToBoolean(0) is false.
    /// </summary>
    [SQLiteFunction(Name = "Compare", Arguments = -1, FuncType = FunctionType.Scalar)]
    class Compare : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                // A two-argument call defaults to a case-insensitive comparison. Any other count
                // leaves ignoreCase true as well, so only a third argument can switch it off.
                var ignoreCase = args.Length == 3 ? Convert.ToBoolean(args[2]) : true;
                return string.Equals(args[0].ToString(), args[1].ToString(), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            }
            catch (Exception e)
            {
                // A null argument or a non-boolean third argument ends up here, and the exception
                // object itself becomes the result.
                return e;
            }
        }
    }

    /// <summary>
    /// The first argument is the delimiter and every later argument is joined with it.
    /// </summary>
    [SQLiteFunction(Name = "Concat", FuncType = FunctionType.Scalar)]
    class ConcatFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            var delimiter = args[0].ToString();
            var delimiterLength = delimiter.Length;
            var res = new StringBuilder();
            for (int i = 1; i < args.Length; i++)
            {
                // Each value is written followed by the delimiter, and the trailing delimiter is
                // cut afterwards. For example, ('-', 'a', 'b') builds "a-b-", and the removal
                // leaves "a-b".
                res.AppendFormat("{0}{1}", args[i], delimiter);
            }
            if (delimiterLength > 0)
            {
                res.Remove(res.Length - delimiterLength, delimiterLength);
            }
            return res.ToString();
        }
    }

    #endregion

    #region Date & time

    static class DatetimeConversionHelper
    {
        /// <summary>
        /// Checks the argument in a fixed order. A double goes through Helpers.JulianDateTime, null
        /// or DBNull gives null without calling processDate, and a string is parsed with the
        /// invariant culture. Anything else goes through Convert.ChangeType. An exception from
        /// parsing or from processDate itself is returned as the result object.
        /// </summary>
        internal static object GetDate(Object obj, Func<DateTime, Object> processDate)
        {
            try
            {
                if (obj is double)
                {
                    return processDate(Helpers.JulianDateTime((double)obj));
                }
                if (obj == DBNull.Value || obj == null)
                {
                    return null;
                }
                if (obj is String)
                {
                    return processDate(DateTime.Parse((String)obj, CultureInfo.InvariantCulture));
                }
                return processDate((DateTime)Convert.ChangeType(obj, typeof(DateTime), CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }

    /// <summary>
    /// Returns a local-time DateTime object directly, unlike AddYear and ParseDateTime, which
    /// return "s" strings.
    /// </summary>
    [SQLiteFunction(Name = "Now", Arguments = 0, FuncType = FunctionType.Scalar)]
    class NowFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Now;
        }
    }

    /// <summary>
    /// A string without an offset parses to an Unspecified kind, which ToUniversalTime treats as
    /// local time before shifting it.
    /// </summary>
    [SQLiteFunction(Name = "Utc", Arguments = 1, FuncType = FunctionType.Scalar)]
    class UtcFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.ToUniversalTime());
        }
    }

    [SQLiteFunction(Name = "FormatDateTime", Arguments = 2, FuncType = FunctionType.Scalar)]
    class FormatDateTimeFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                // The pattern in args[1] is applied with the current culture. If args[1] is not a
                // string, the cast fails inside the lambda, and GetDate returns that exception.
                return DatetimeConversionHelper.GetDate(args[0], d => d.ToString((string)args[1]));
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }

    [SQLiteFunction(Name = "OADate", Arguments = 1, FuncType = FunctionType.Scalar)]
    class OADateFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                // Produces the OLE Automation double: whole days since the OLE epoch plus the time
                // of day as a fraction.
                return DatetimeConversionHelper.GetDate(args[0], d => d.ToOADate());
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }

    [SQLiteFunction(Name = "ParseDateTime", Arguments = 2, FuncType = FunctionType.Scalar)]
    class ParseDateTimeFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                // The text must match the pattern exactly under the invariant culture. The result
                // is normalised to the sortable "yyyy-MM-ddTHH:mm:ss" form, so the output no
                // longer follows the input layout.
                DateTime dt = DateTime.ParseExact((string)args[0], (string)args[1], CultureInfo.InvariantCulture);
                return dt.ToString("s");
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }

    /// <summary>
    /// Today's local date with the time set to midnight.
    /// </summary>
    [SQLiteFunction(Name = "Today", Arguments = 0, FuncType = FunctionType.Scalar)]
    class TodayFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DateTime.Today;
        }
    }

    /// <summary>
    /// Year and the part functions after it all share GetDate. A NULL input gives NULL, and the
    /// extracted part is returned as a number.
    /// </summary>
    [SQLiteFunction(Name = "Year", Arguments = 1, FuncType = FunctionType.Scalar)]
    class YearFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.Year);
        }
    }

    [SQLiteFunction(Name = "AddYear", Arguments = 2, FuncType = FunctionType.Scalar)]
    class AddYearFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            // Convert.ToInt32(args[1]) may be negative to go back in time. A result outside the
            // DateTime range throws inside the lambda and is returned as an exception.
            return DatetimeConversionHelper.GetDate(args[0], d => d.AddYears(Convert.ToInt32(args[1])).ToString("s"));
        }
    }

    [SQLiteFunction(Name = "Month", Arguments = 1, FuncType = FunctionType.Scalar)]
    class MonthFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.Month);
        }
    }

    [SQLiteFunction(Name = "Day", Arguments = 1, FuncType = FunctionType.Scalar)]
    class DayFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.Day);
        }
    }

    [SQLiteFunction(Name = "DayOfWeek", Arguments = 1, FuncType = FunctionType.Scalar)]
    class DayOfWeekFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            // Returns the DayOfWeek enum value, not a number or a name string.
            return DatetimeConversionHelper.GetDate(args[0], d => d.DayOfWeek);
        }
    }

    [SQLiteFunction(Name = "DayOfYear", Arguments = 1, FuncType = FunctionType.Scalar)]
    class DayOfYearFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.DayOfYear);
        }
    }

    [SQLiteFunction(Name = "Hour", Arguments = 1, FuncType = FunctionType.Scalar)]
    class HourFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.Hour);
        }
    }

    [SQLiteFunction(Name = "Minute", Arguments = 1, FuncType = FunctionType.Scalar)]
    class MinuteFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.Minute);
        }
    }

    [SQLiteFunction(Name = "Second", Arguments = 1, FuncType = FunctionType.Scalar)]
    class SecondFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.Second);
        }
    }

    [SQLiteFunction(Name = "Millisecond", Arguments = 1, FuncType = FunctionType.Scalar)]
    class MillisecondFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return DatetimeConversionHelper.GetDate(args[0], d => d.Millisecond);
        }
    }

    #endregion

    #region Engines

    /// <summary>
    /// Returns the value at the requested position when the values are ordered by their order key.
    /// Negative positions count from the end.
    /// </summary>
    [SQLiteFunction("ElementAt", 3, FunctionType.Aggregate)]
    class ElementAtFunc : SQLiteFunction
    {
        /// <summary>
        /// Holds one group's state: the position taken from the group's first row, and the (order
        /// key, value) pairs collected in arrival order.
        /// </summary>
        private class ElementAtData
        {
            public int RequestedPosition { get; set; }
            private readonly List<Tuple<object, object>> _data = new List<Tuple<object, object>>();

            public ElementAtData(int requestedPosition)
            {
                RequestedPosition = requestedPosition;
            }

            public void AddItem(object order, object value)
            {
                _data.Add(new Tuple<object, object>(order, value));
            }

            public object GetElement()
            {
                // Position 0, or a position larger in magnitude than the item count, yields NULL.
                // For example, with 5 items, -6 and 6 give NULL.
                if (Math.Abs(RequestedPosition) > _data.Count || RequestedPosition == 0) return null;
                // Sorting happens on every call with the default object comparer. OrderBy is
                // stable, so equal keys keep their row order. A negative position counts from the
                // end: with 5 items, -2 maps to ElementAt(3), the second-last element.
                return RequestedPosition > 0
                    ? (from i in _data orderby i.Item1 select i.Item2).ElementAt(RequestedPosition - 1)
                    : (from i in _data orderby i.Item1 select i.Item2).ElementAt(_data.Count + RequestedPosition);
            }
        }

        /// <summary>
        /// The position argument is read only on a group's first row, so a different value in later
        /// rows of the same group is ignored.
        /// </summary>
        public override void Step(object[] args, int stepNumber, ref object contextData)
        {
            try
            {
                ElementAtData data;
                if (contextData == null)
                {
                    data = new ElementAtData(Convert.ToInt32(args[0]));
                    contextData = data;
                }
                else
                {
                    data = (ElementAtData)contextData;
                }
                // Rows whose order key is NULL are skipped entirely. A NULL value with a non-NULL
                // key is still collected.
                if (args[2] != DBNull.Value)
                {
                    data.AddItem(args[2], args[1]);
                }
            }
            catch (Exception e)
            {
                // Unlike the scalar functions, failures here are rethrown as an ArgumentException
                // wrapping the original.
                throw new ArgumentException("ElemenAt function failed with messsage: " + e.Message, e);
            }
        }

        public override object Final(object contextData)
        {
            // contextData stays null when Step never ran for the group, so an empty group yields
            // NULL.
            return contextData == null ? null : ((ElementAtData)contextData).GetElement();
        }
    }

    [SQLiteFunction(Name = "Format", Arguments = -1, FuncType = FunctionType.Scalar)]
    class FormatFunc : SQLiteFunction
    {
        /// <summary>
        /// String arguments are tried against exactly these layouts. For the time-only layouts, the
        /// date part becomes the current date.
        /// </summary>
        static readonly string[] formats = new string[] { "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.fff", "HH:mm", "HH:mm:ss", "yyyy-MM-ddTHH:mm", "yyyyMMdd HHmmss" };

        public override object Invoke(object[] args)
        {
            if (args.Length < 1) throw new ArgumentException("Format must have at least one parameter");
            // The pattern must be a real string, so a NULL pattern, which is not a string, is
            // rejected by this check.
            if (args[0].GetType() != typeof(string)) throw new ArgumentException("First argument to Format must be a string");

            var listArgs = new List<object>();
            //at 0 the pattern is kept.
            foreach (var item in args.Skip(1))
            {
                DateTime actual;
                // A string that matches one of the layouts becomes a DateTime, so date specifiers
                // such as {1:dd.MM} in the pattern apply to it. Any other string or value is
                // passed unchanged.
                if (item is string && DateTime.TryParseExact((string)item, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out actual))
                    listArgs.Add(actual);
                else
                    listArgs.Add(item);
            }
            try
            {
                // A placeholder index with no matching argument makes string.Format throw a
                // FormatException. That exception comes back wrapped as the result object.
                return string.Format((string)args.First(), listArgs.ToArray());
            }
            catch (Exception e)
            {
                return new Exception("Format function exception: " + e.Message, e);
            }
        }
    }

    enum ArgValidationStatus { Valid, WrongNumberOfParams, BadParamType }

    /// <summary>
    /// Describes the result of an argument check. The private constructor is used only for the two
    /// shared static instances, while each BadParamType result is built fresh with the failing
    /// position and types.
    /// </summary>
    class FuncArgsValidationInfo
    {
        public ArgValidationStatus Status { get; set; }
        public int? ParameterWithError { get; set; }
        public Type ExpectedType { get; private set; }
        public Type PassedType { get; private set; }

        FuncArgsValidationInfo()
        {
        }

        public FuncArgsValidationInfo(int paramWithError, Type expectedType, Type passedType)
        {
            Status = ArgValidationStatus.BadParamType;
            ParameterWithError = paramWithError;
            ExpectedType = expectedType;
            PassedType = passedType;
        }

        /// <summary>
        /// Valid gets no Status assignment, so it carries the enum default,
        /// ArgValidationStatus.Valid, the first member.
        /// </summary>
        public static FuncArgsValidationInfo Valid = new FuncArgsValidationInfo();
        public static FuncArgsValidationInfo WrongNrOfParams = new FuncArgsValidationInfo() { Status = ArgValidationStatus.WrongNumberOfParams };
    }

    class FuncParamHelper
    {
        /// <summary>
        /// The count is checked before any type. Null and DBNull are accepted at any position. A
        /// value passes if its type is assignable to the expected type, or if a TypeDescriptor
        /// converter can convert in either direction; for example, a string passes for DateTime
        /// through DateTimeConverter. Only the first failing position is reported.
        /// </summary>
        public static FuncArgsValidationInfo AreParamsOk(object[] args, params Type[] expectedTypes)
        {
            if (args.Length != expectedTypes.Length)
            {
                return FuncArgsValidationInfo.WrongNrOfParams;
            }

            for (int i = 0; i < expectedTypes.Length; i++)
            {
                var param = args[i];
                if (param == null || param == DBNull.Value) continue;
                var paramType = param.GetType();
                var expType = expectedTypes[i];
                if (!expType.IsAssignableFrom(paramType) &&
                    !TypeDescriptor.GetConverter(expType).CanConvertFrom(paramType) &&
                    !TypeDescriptor.GetConverter(paramType).CanConvertTo(expType))
                {
                    return new FuncArgsValidationInfo(i, expType, paramType);
                }
            }
            return FuncArgsValidationInfo.Valid;
        }

        /// <summary>
        /// Turns a failed check into an ArgumentException whose message names the function and
        /// either both counts or the 0-based position and both type names.
        /// </summary>
        public static void VerifyParams(string funcName, object[] args, params Type[] expectedTypes)
        {
            var checkResult = AreParamsOk(args, expectedTypes);

            if (checkResult.Status == ArgValidationStatus.WrongNumberOfParams)
                throw new ArgumentException(string.Format("The function {0} expects {1} parameters but has been called with {2}", funcName, expectedTypes.Length, args.Length));
            if (checkResult.Status == ArgValidationStatus.BadParamType)
                throw new ArgumentException(
                    string.Format(
                    "The function {0} has an invalid argument at position {1} (0-based). Expected parameter type is '{2}', passed argument is of type '{3}'.",
                    funcName, checkResult.ParameterWithError, checkResult.ExpectedType.Name, checkResult.PassedType.Name)
                    );
        }
    }
    #endregion

    /// <summary>
    /// Uses the spherical law of cosines in degrees, with an earth radius of 6,371,000 metres, and
    /// truncates the result to whole metres. For example, (0,0) to (0,1) gives acos(cos 1°) ×
    /// 6371000, about 111194.9, which is stored as 111194.
    /// </summary>
    public static class GpsDistance
    {
        public static int Calculate(double lat1, double lon1, double lat2, double lon2)
        {
            // Math.Min caps rounding error above 1.0, which would make Acos return NaN when the
            // two points are identical.
            return (int)(Math.Acos(Math.Min(1.0, Math.Sin(lat1 * Math.PI / 180.0) * Math.Sin(lat2 * Math.PI / 180.0) + Math.Cos(lat1 * Math.PI / 180.0) * Math.Cos(lat2 * Math.PI / 180.0) * Math.Cos(lon2 * Math.PI / 180.0 - lon1 * Math.PI / 180.0))) * 6371000);
        }

        /// <summary>
        /// Returns null as soon as any coordinate is missing. Otherwise it uses the same formula
        /// and truncation as the non-nullable overload.
        /// </summary>
        public static int? Calculate(double? lat1, double? lon1, double? lat2, double? lon2)
        {
            if (!lat1.HasValue || !lon1.HasValue || !lat2.HasValue || !lon2.HasValue)
                return null;
            return (int)(Math.Acos(Math.Min(1.0, Math.Sin(lat1.Value * Math.PI / 180.0) * Math.Sin(lat2.Value * Math.PI / 180.0) + Math.Cos(lat1.Value * Math.PI / 180.0) * Math.Cos(lat2.Value * Math.PI / 180.0) * Math.Cos(lon2.Value * Math.PI / 180.0 - lon1.Value * Math.PI / 180.0))) * 6371000);
        }
    }

    [SQLiteFunction(Name = "gpsdist", Arguments = 4, FuncType = FunctionType.Scalar)]
    class GpsDistFunc : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                double lat1 = Convert.ToDouble(args[0]);
                double lon1 = Convert.ToDouble(args[1]);
                double lat2 = Convert.ToDouble(args[2]);
                double lon2 = Convert.ToDouble(args[3]);
                return GpsDistance.Calculate(lat1, lon1, lat2, lon2);
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }

}
