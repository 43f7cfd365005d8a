// Stand-in for MDbg's MDbgValue: a value in the described debuggee (MDbgProcess.cs). Its memory is the test's own objects: a
// value wraps an object and its declared type (a Nullable keeps its hasValue and value fields); fields, properties and array
// items are read by reflection, and InvokeToString calls the object's ToString, as a function evaluation would.
using Microsoft.CSharp;
using System;
using System.CodeDom;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Microsoft.Samples.Debugging.MdbgEngine
{
    public class MDbgValue
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly object value;
        private readonly Type type;
        private readonly MemberInfo member;

        public MDbgValue(string name, object value, Type type = null)
            : this(name, value, type, null)
        {
        }

        private MDbgValue(string name, object value, Type type, MemberInfo member)
        {
            Name = name;
            this.value = value;
            this.type = Nullable.GetUnderlyingType(type ?? typeof(object)) != null ? type : value?.GetType() ?? type ?? typeof(object);
            this.member = member;
        }

        public string Name { get; }
        public string TypeName => new CSharpCodeProvider().GetTypeOutput(new CodeTypeReference(type));
        public bool IsNull => value == null && Nullable.GetUnderlyingType(type) == null;
        public bool IsArrayType => !IsNull && type.IsArray;
        public bool IsComplexType => !IsNull && !type.IsPrimitive && !type.IsEnum && !type.IsArray && type != typeof(string);
        public bool IsProperty => member is PropertyInfo;
        public bool IsPrivate => (member as FieldInfo)?.IsPrivate ?? (member as PropertyInfo)?.GetMethod.IsPrivate == true;
        public bool IsStatic => (member as FieldInfo)?.IsStatic == true;

        public string GetStringValue(bool expand)
        {
            return IsNull ? "<null>"
                : value is string text ? "\"" + text + "\""
                : IsComplexType || IsArrayType ? "{" + TypeName + "}"
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public string InvokeToString()
        {
            return value?.ToString();
        }

        public MDbgValue GetField(string name, bool nonPublic)
        {
            return GetFields().FirstOrDefault(f => f.Name == name && (nonPublic || !f.IsPrivate))
                ?? throw new ArgumentException($"{TypeName} has no field {name}.");
        }

        public MDbgValue[] GetFields()
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return new[] { new MDbgValue("hasValue", value != null), new MDbgValue("value", value ?? Activator.CreateInstance(underlying)) };
            }
            return type.GetFields(Members).Select(f => new MDbgValue(f.Name, f.GetValue(value), f.FieldType, f)).ToArray();
        }

        public MDbgValue[] GetProperties(MDbgFrame evalFrame)
        {
            return type.GetProperties(Members)
                .Where(p => p.GetMethod != null && p.GetIndexParameters().Length == 0 && Nullable.GetUnderlyingType(type) == null)
                .Select(p => new MDbgValue(p.Name, p.GetValue(value), p.PropertyType, p))
                .ToArray();
        }

        public MDbgValue[] GetArrayItems(int maxCount)
        {
            return ((Array)value).Cast<object>().Take(maxCount)
                .Select((item, i) => new MDbgValue("[" + i + "]", item, type.GetElementType()))
                .ToArray();
        }

        internal MDbgValue GetMember(string name)
        {
            return GetFields().Concat(GetProperties(null)).FirstOrDefault(m => m.Name == name);
        }
    }
}
