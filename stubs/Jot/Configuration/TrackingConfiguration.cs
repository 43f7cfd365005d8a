// Stand-in for the Jot library (not served here): what a Tracker stores for objects of one type (or one object):
// the id, the properties (with defaults), the events that persist or stop the tracking, and the hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jot.Configuration.Attributes;

namespace Jot.Configuration
{
    public class TrackingConfiguration
    {
        internal readonly Dictionary<string, object> PropertyDefaults = new Dictionary<string, object>();
        internal readonly List<string> PersistEvents = new List<string>();
        internal readonly List<string> StopEvents = new List<string>();
        internal Func<object, string> IdFunc;
        internal object Namespace;
        internal bool IncludeType = true;
        internal Func<object, bool> CanPersistFunc;
        internal Action<object, PropertyOperationData> PersistingPropertyAction;
        internal Action<object, PropertyOperationData> ApplyingPropertyAction;

        internal Tracker Tracker { get; }
        private Type TargetType { get; }

        internal TrackingConfiguration(Tracker tracker, Type targetType)
        {
            Tracker = tracker;
            TargetType = targetType;
            AddTrackableProperties();
        }

        internal TrackingConfiguration(TrackingConfiguration source, Type targetType) : this(source.Tracker, targetType)
        {
            foreach (var p in source.PropertyDefaults)
                PropertyDefaults[p.Key] = p.Value;
            PersistEvents.AddRange(source.PersistEvents);
            StopEvents.AddRange(source.StopEvents);
            IdFunc = source.IdFunc;
            Namespace = source.Namespace;
            IncludeType = source.IncludeType;
            CanPersistFunc = source.CanPersistFunc;
            PersistingPropertyAction = source.PersistingPropertyAction;
            ApplyingPropertyAction = source.ApplyingPropertyAction;
        }

        private void AddTrackableProperties()
        {
            foreach (var p in TargetType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                         .Where(p => p.IsDefined(typeof(TrackableAttribute), true) && !PropertyDefaults.ContainsKey(p.Name)))
                PropertyDefaults[p.Name] = NoDefault;
        }

        internal static readonly object NoDefault = new object();

        public TrackingConfiguration<T> AsGeneric<T>() => new TrackingConfiguration<T>(this);

        public TrackingConfiguration Id(Func<object, string> idFunc, object @namespace = null, bool includeType = true)
        {
            IdFunc = idFunc;
            Namespace = @namespace;
            IncludeType = includeType;
            return this;
        }

        public TrackingConfiguration Property(string name, object defaultValue)
        {
            PropertyDefaults[name] = defaultValue;
            return this;
        }

        public TrackingConfiguration PersistOn(string eventName)
        {
            PersistEvents.Add(eventName);
            return this;
        }

        public TrackingConfiguration StopTrackingOn(string eventName)
        {
            StopEvents.Add(eventName);
            return this;
        }

        internal string GetStoreId(object target)
        {
            var parts = new List<string>();
            if (Namespace != null)
                parts.Add(Namespace.ToString());
            if (IncludeType || IdFunc == null)
                parts.Add(TargetType.Name);
            if (IdFunc != null)
                parts.Add(IdFunc(target));
            return string.Join("_", parts);
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (p != null)
                    return p;
            }
            return null;
        }
    }
}
