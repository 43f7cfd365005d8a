// Part of the in-memory Excel stand-in (Excel is not available here): evaluates a cell's formula when its value is read.
// Knows numbers, text, TRUE/FALSE, references (A1, $A$1, Sheet1!A1:B2, 'My Sheet'!A1), the operators + - * / ^ & and
// comparisons, SUM/MIN/MAX/AVERAGE/COUNT/IF, and the functions an add-in registered by name (see InMemoryApplication.Run).
// Errors are Excel's error values as .NET sees them (Int32 codes such as #DIV/0! = -2146826281).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    internal class Formulas
    {
        public const int ErrorDiv0 = -2146826281;
        public const int ErrorNA = -2146826246;
        public const int ErrorName = -2146826259;
        public const int ErrorRef = -2146826265;
        public const int ErrorValue = -2146826273;

        private static readonly Regex token = new Regex(
            @"\s*(?:(?<number>\d+(\.\d+)?([eE][+-]?\d+)?)|(?<string>""([^""]|"""")*"")|(?<ref>('([^']|'')+'|[A-Za-z_][\w\.]*)!\$?[A-Za-z]{1,3}\$?\d+(:\$?[A-Za-z]{1,3}\$?\d+)?|\$?[A-Za-z]{1,3}\$?\d+(:\$?[A-Za-z]{1,3}\$?\d+)?(?![\w\.\(]))|(?<name>[A-Za-z_][\w\.]*)|(?<op><>|<=|>=|[-+*/^&=<>(),:]))",
            RegexOptions.Compiled);

        [ThreadStatic]
        private static HashSet<(InMemoryWorksheet, int, int)> evaluating;

        private readonly InMemoryWorksheet sheet;
        private readonly List<(string Kind, string Text)> tokens = new List<(string Kind, string Text)>();
        private int position;

        private Formulas(InMemoryWorksheet sheet, string formula)
        {
            this.sheet = sheet;
            for (int at = 1; at < formula.Length;)
            {
                var match = token.Match(formula, at);
                if (!match.Success || match.Index != at || match.Length == 0)
                {
                    if (formula.Substring(at).Trim().Length == 0) break;
                    throw new FormatException(formula);
                }
                var kind = new[] { "number", "string", "ref", "name", "op" }.First(k => match.Groups[k].Success);
                tokens.Add((kind, match.Groups[kind].Value));
                at += match.Length;
            }
        }

        public static bool IsError(object value)
        {
            return value is int code && new[] { ErrorDiv0, ErrorNA, ErrorName, ErrorRef, ErrorValue, -2146826288, -2146826252 }.Contains(code);
        }

        public static object Evaluate(InMemoryWorksheet sheet, int row, int column, string formula)
        {
            evaluating = evaluating ?? new HashSet<(InMemoryWorksheet, int, int)>();
            if (!evaluating.Add((sheet, row, column)))
            {
                return 0.0;
            }
            try
            {
                var parser = new Formulas(sheet, formula);
                var result = Scalar(parser.Comparison());
                return parser.position == parser.tokens.Count ? result : ErrorName;
            }
            catch (FormatException)
            {
                return ErrorName;
            }
            finally
            {
                evaluating.Remove((sheet, row, column));
            }
        }

        private bool Next(string op)
        {
            if (position < tokens.Count && tokens[position].Kind == "op" && tokens[position].Text == op)
            {
                position++;
                return true;
            }
            return false;
        }

        private object Comparison()
        {
            var left = Concatenation();
            foreach (var op in new[] { "=", "<>", "<=", ">=", "<", ">" })
            {
                if (Next(op))
                {
                    var right = Scalar(Concatenation());
                    left = Scalar(left);
                    if (IsError(left)) return left;
                    if (IsError(right)) return right;
                    var order = left is string || right is string
                        ? string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)
                        : Number(left).CompareTo(Number(right));
                    return op == "=" ? order == 0 : op == "<>" ? order != 0 : op == "<" ? order < 0 : op == ">" ? order > 0 : op == "<=" ? order <= 0 : order >= 0;
                }
            }
            return left;
        }

        private object Concatenation()
        {
            var left = Additive();
            while (Next("&"))
            {
                var l = Scalar(left);
                var r = Scalar(Additive());
                left = IsError(l) ? l : IsError(r) ? r : Text(l) + Text(r);
            }
            return left;
        }

        private object Additive()
        {
            var left = Term();
            while (true)
            {
                if (Next("+")) left = Arithmetic(left, Term(), (a, b) => a + b);
                else if (Next("-")) left = Arithmetic(left, Term(), (a, b) => a - b);
                else return left;
            }
        }

        private object Term()
        {
            var left = Power();
            while (true)
            {
                if (Next("*")) left = Arithmetic(left, Power(), (a, b) => a * b);
                else if (Next("/")) left = Arithmetic(left, Power(), (a, b) => b == 0 ? double.NaN : a / b);
                else return left;
            }
        }

        private object Power()
        {
            var left = Unary();
            while (Next("^"))
            {
                left = Arithmetic(left, Unary(), Math.Pow);
            }
            return left;
        }

        private object Unary()
        {
            if (Next("-")) return Arithmetic(0.0, Unary(), (a, b) => a - b);
            if (Next("+")) return Unary();
            return Primary();
        }

        private object Primary()
        {
            if (position >= tokens.Count) throw new FormatException();
            var (kind, text) = tokens[position++];
            switch (kind)
            {
                case "number":
                    return double.Parse(text, CultureInfo.InvariantCulture);
                case "string":
                    return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
                case "ref":
                    return Reference(text);
                case "name":
                    if (Next("("))
                    {
                        var args = new List<object>();
                        if (!Next(")"))
                        {
                            do { args.Add(Comparison()); } while (Next(","));
                            if (!Next(")")) throw new FormatException();
                        }
                        return Call(text, args);
                    }
                    if (string.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase)) return true;
                    if (string.Equals(text, "FALSE", StringComparison.OrdinalIgnoreCase)) return false;
                    var name = sheet.Workbook.NameList.FirstOrDefault(n => string.Equals(n.Name, text, StringComparison.OrdinalIgnoreCase));
                    return name?.RefersToRange as InMemoryRange ?? (object)ErrorName;
                default:
                    if (text == "(")
                    {
                        var inner = Comparison();
                        if (!Next(")")) throw new FormatException();
                        return inner;
                    }
                    throw new FormatException();
            }
        }

        private object Reference(string text)
        {
            var target = sheet;
            var bang = text.LastIndexOf('!');
            if (bang >= 0)
            {
                var sheetName = text.Substring(0, bang).Trim('\'').Replace("''", "'");
                target = sheet.Workbook.SheetList.FirstOrDefault(s => string.Equals(s.Name, sheetName, StringComparison.OrdinalIgnoreCase));
                if (target == null) return ErrorRef;
            }
            return new InMemoryRange(target, new[] { Area.Parse(text.Substring(bang + 1)) });
        }

        private object Call(string function, List<object> args)
        {
            switch (function.ToUpperInvariant())
            {
                case "SUM": return Aggregate(args, values => values.Sum());
                case "MIN": return Aggregate(args, values => values.DefaultIfEmpty(0).Min());
                case "MAX": return Aggregate(args, values => values.DefaultIfEmpty(0).Max());
                case "AVERAGE": return Aggregate(args, values => values.Any() ? values.Average() : double.NaN);
                case "COUNT": return (double)Values(args).Count(v => v is double);
                case "IF":
                    var condition = Scalar(args[0]);
                    if (IsError(condition)) return condition;
                    return Number(condition) != 0 ? Scalar(args.ElementAtOrDefault(1) ?? true) : Scalar(args.ElementAtOrDefault(2) ?? false);
            }
            var excel = (InMemoryApplication)sheet.Application;
            if (!excel.Functions.ContainsKey(function))
            {
                return ErrorName;
            }
            try
            {
                var result = excel.CallFunction(function, args.Select(a => a is InMemoryRange range ? UdfArgument(range) : a).ToArray());
                return result is object[,] array ? array.GetValue(array.GetLowerBound(0), array.GetLowerBound(1)) : result;
            }
            catch (Exception)
            {
                return ErrorValue;
            }
        }

        private static object UdfArgument(InMemoryRange range)
        {
            var value = range.Value2;
            if (value is object[,] array)
            {
                var copy = new object[array.GetLength(0), array.GetLength(1)];
                Array.Copy(array, copy, array.Length);
                return copy;
            }
            return value;
        }

        private static object Aggregate(List<object> args, Func<IEnumerable<double>, double> aggregate)
        {
            var values = Values(args).ToList();
            var error = values.FirstOrDefault(IsError);
            if (error != null) return error;
            var result = aggregate(values.OfType<double>());
            return double.IsNaN(result) ? ErrorDiv0 : (object)result;
        }

        private static IEnumerable<object> Values(List<object> args)
        {
            foreach (var arg in args)
            {
                if (arg is InMemoryRange range)
                {
                    foreach (InMemoryRange cell in range.Cells)
                    {
                        var value = cell.CellValue(cell.Row, cell.Column);
                        if (value is double || IsError(value)) yield return value;
                        else if (value is DateTime date) yield return date.ToOADate();
                    }
                }
                else
                {
                    var value = Scalar(arg);
                    yield return IsError(value) ? value : value is string text && !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? ErrorValue : (object)Number(value);
                }
            }
        }

        private static object Scalar(object value)
        {
            if (value is InMemoryRange range)
            {
                return range.Count == 1 ? range.CellValue(range.Row, range.Column) : ErrorValue;
            }
            return value is DateTime date ? date.ToOADate() : value;
        }

        private static object Arithmetic(object left, object right, Func<double, double, double> op)
        {
            left = Scalar(left);
            right = Scalar(right);
            if (IsError(left)) return left;
            if (IsError(right)) return right;
            if (!IsNumeric(left) || !IsNumeric(right)) return ErrorValue;
            var result = op(Number(left), Number(right));
            return double.IsNaN(result) || double.IsInfinity(result) ? ErrorDiv0 : (object)result;
        }

        private static bool IsNumeric(object value)
        {
            return !(value is string text) || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        private static double Number(object value)
        {
            return value == null ? 0
                : value is bool flag ? (flag ? 1 : 0)
                : value is string text ? (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed) ? parsed : 0)
                : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static string Text(object value)
        {
            return value is bool flag ? (flag ? "TRUE" : "FALSE") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
