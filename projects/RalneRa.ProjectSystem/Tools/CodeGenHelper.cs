using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneRa.ProjectSystem.Tools
{
    public static class CodeGenHelper
    {
        public static string EscapeName(this string name)
        {
            var escaped = Regex.Replace(name ?? "", @"[^\p{L}\p{Nd}_]", "_");
            return escaped.Length == 0 || char.IsDigit(escaped[0]) ? "_" + escaped : escaped;
        }

        public static string EscapeNamespaceName(this string name)
            => string.Join(".", name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(EscapeName));

        public static string GetTypeName(Type type, string language = "CS")
        {
            var name = type == typeof(string) ? (language == "VB" ? "String" : "string")
                : type == typeof(object) ? (language == "VB" ? "Object" : "object")
                : type.FullName;
            return type.IsValueType ? (language == "VB" ? $"Nullable(Of {name})" : name + "?") : name;
        }
    }
}
