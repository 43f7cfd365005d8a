// Stand-in for the Jot library (not served here): tracks objects' configured properties, applying the stored values
// on Track and writing the current values to the store on Persist (or when a configured event fires).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jot.Configuration;
using Jot.Storage;
using Newtonsoft.Json.Linq;

namespace Jot
{
    public class Tracker
    {
        private readonly Dictionary<Type, TrackingConfiguration> typeConfigurations = new Dictionary<Type, TrackingConfiguration>();
        private readonly ConditionalWeakTable<object, TrackingConfiguration> instanceConfigurations = new ConditionalWeakTable<object, TrackingConfiguration>();
        private readonly List<TrackedObject> tracked = new List<TrackedObject>();

        private IStore Store { get; }

        public Tracker(IStore store)
        {
            Store = store;
        }

        public TrackingConfiguration<T> Configure<T>()
        {
            if (!typeConfigurations.TryGetValue(typeof(T), out var configuration))
                typeConfigurations[typeof(T)] = configuration = new TrackingConfiguration(this, typeof(T));
            return configuration.AsGeneric<T>();
        }

        public TrackingConfiguration Configure(object target)
        {
            return instanceConfigurations.GetValue(target, t => new TrackingConfiguration(GetTypeConfiguration(t.GetType()), t.GetType()));
        }

        private TrackingConfiguration GetTypeConfiguration(Type type)
        {
            if (typeConfigurations.TryGetValue(type, out var configuration))
                return configuration;
            var baseType = type.BaseType;
            while (baseType != null && !typeConfigurations.ContainsKey(baseType))
                baseType = baseType.BaseType;
            configuration = baseType == null ? new TrackingConfiguration(this, type) : new TrackingConfiguration(typeConfigurations[baseType], type);
            typeConfigurations[type] = configuration;
            return configuration;
        }

        private TrackingConfiguration GetConfiguration(object target)
        {
            if (instanceConfigurations.TryGetValue(target, out var configuration))
                return configuration;
            configuration = GetTypeConfiguration(target.GetType());
            if (target is ITrackingAware aware)
            {
                configuration = Configure(target);
                aware.ConfigureTracking(configuration);
            }
            return configuration;
        }

        public void Track(object target)
        {
            var configuration = GetConfiguration(target);
            var data = Store.GetData(configuration.GetStoreId(target));
            foreach (var property in configuration.PropertyDefaults)
            {
                var info = TrackingConfiguration.FindProperty(target.GetType(), property.Key);
                if (info == null || !info.CanWrite)
                    continue;
                if (data.TryGetValue(property.Key, out var value))
                {
                    var operation = new PropertyOperationData(property.Key, value);
                    configuration.ApplyingPropertyAction?.Invoke(target, operation);
                    info.SetValue(target, Convert(operation.Value, info.PropertyType));
                }
                else if (property.Value != TrackingConfiguration.NoDefault)
                    info.SetValue(target, property.Value);
            }

            if (tracked.Any(t => t.Target == target))
                return;
            var trackedObject = new TrackedObject(target);
            foreach (var eventName in configuration.PersistEvents)
                trackedObject.Subscribe(eventName, () => Persist(trackedObject.Target));
            foreach (var eventName in configuration.StopEvents)
                trackedObject.Subscribe(eventName, () => StopTracking(trackedObject.Target));
            tracked.Add(trackedObject);
        }

        public void Persist(object target)
        {
            var configuration = GetConfiguration(target);
            if (configuration.CanPersistFunc != null && !configuration.CanPersistFunc(target))
                return;
            var values = new Dictionary<string, object>();
            foreach (var name in configuration.PropertyDefaults.Keys)
            {
                var info = TrackingConfiguration.FindProperty(target.GetType(), name);
                if (info == null)
                    continue;
                var operation = new PropertyOperationData(name, info.GetValue(target));
                configuration.PersistingPropertyAction?.Invoke(target, operation);
                values[name] = operation.Value;
            }
            Store.SetData(configuration.GetStoreId(target), values);
        }

        public void PersistAll()
        {
            tracked.RemoveAll(t => t.Target == null);
            foreach (var target in tracked.Select(t => t.Target).Where(t => t != null).ToList())
                Persist(target);
        }

        private void StopTracking(object target)
        {
            var trackedObject = tracked.FirstOrDefault(t => t.Target == target);
            trackedObject?.Unsubscribe();
            tracked.Remove(trackedObject);
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            return (value as JToken ?? JToken.FromObject(value)).ToObject(type);
        }

        private class TrackedObject
        {
            private readonly WeakReference reference;
            private readonly List<(EventInfo Event, Delegate Handler)> handlers = new List<(EventInfo, Delegate)>();

            public TrackedObject(object target)
            {
                reference = new WeakReference(target);
            }

            public object Target => reference.Target;

            public void Subscribe(string eventName, Action action)
            {
                var target = Target;
                var eventInfo = target.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new ArgumentException($"{target.GetType().Name} has no event {eventName}.");
                var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters()
                    .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                var handler = Expression.Lambda(eventInfo.EventHandlerType, Expression.Invoke(Expression.Constant(action)), parameters).Compile();
                eventInfo.GetAddMethod(true).Invoke(target, new object[] { handler });
                handlers.Add((eventInfo, handler));
            }

            public void Unsubscribe()
            {
                var target = Target;
                if (target != null)
                    handlers.ForEach(h => h.Event.GetRemoveMethod(true).Invoke(target, new object[] { h.Handler }));
                handlers.Clear();
            }
        }
    }
}
