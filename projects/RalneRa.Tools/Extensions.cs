using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Tools
{
    public static class Extensions
    {
        private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        public static Option<T> SingleOptional<T>(this IEnumerable<T> source)
        {
            return source.SingleOptional(x => true);
        }

        public static Option<T> SingleOptional<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var matches = source.Where(predicate).Take(2).ToList();
            if (matches.Count > 1)
                throw new InvalidOperationException("Sequence contains more than one matching element");
            return matches.Count == 1 ? new Some<T>(matches[0]) : (Option<T>)None.Value;
        }

        public static Option<T> FirstOptional<T>(this IEnumerable<T> source)
        {
            return source.FirstOptional(x => true);
        }

        public static Option<T> FirstOptional<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                    return new Some<T>(item);
            }
            return None.Value;
        }

        public static Option<T> LastOptional<T>(this IEnumerable<T> source)
        {
            var items = source.ToList();
            return items.Count > 0 ? new Some<T>(items[items.Count - 1]) : (Option<T>)None.Value;
        }

        public static Option<T> AsOption<T>(this T? value) where T : struct
        {
            return value.HasValue ? new Some<T>(value.Value) : (Option<T>)None.Value;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static IReadOnlyList<T> AsReadonly<T>(this IEnumerable<T> source)
        {
            return source.ToList().AsReadOnly();
        }

        public static string Join(this IEnumerable<string> source, string separator)
        {
            return string.Join(separator, source);
        }

        public static string Coallesce(this string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static bool IsNumeric(this Type type)
        {
            return NumericTypes.Contains(type);
        }

        public static bool IsNullable(this Type type)
        {
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }

        public static Type ToNullable(this Type type)
        {
            return type.IsValueType && !type.IsNullable() ? typeof(Nullable<>).MakeGenericType(type) : type;
        }

        public static Type FromNullable(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        public static bool IsSimpleType(this Type type)
        {
            type = type.FromNullable();
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
        }

        public static Type GetEnumerableItemType(this Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            var enumerableType = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerableType?.GetGenericArguments()[0];
        }

        public static object GetDefaultValue(this Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        public static Color AdjustBrightness(this Color color, double correction)
        {
            Func<byte, int> adjust = c => correction < 0 ? (int)(c * (1 + correction)) : (int)(c + (255 - c) * correction);
            return Color.FromArgb(color.A, adjust(color.R), adjust(color.G), adjust(color.B));
        }

        public static string ComputeHash(this byte[] bytes)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "");
        }

        public static async Task CancelOn(this Task task, CancellationToken cancellationToken)
        {
            var cancelled = new TaskCompletionSource<bool>();
            using (cancellationToken.Register(() => cancelled.TrySetCanceled()))
                await await Task.WhenAny(task, cancelled.Task);
        }

        public static async Task<T> CancelOn<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            await ((Task)task).CancelOn(cancellationToken);
            return await task;
        }

        public static void UpdateValues(this object[,] values, Func<object, object> transformation)
        {
            for (int row = values.GetLowerBound(0); row <= values.GetUpperBound(0); row++)
                for (int col = values.GetLowerBound(1); col <= values.GetUpperBound(1); col++)
                    values[row, col] = transformation(values[row, col]);
        }
    }
}
