// Stand-in for the Jot library (not served here): the typed view of a TrackingConfiguration used by fluent set-up code.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Jot.Configuration
{
    public class TrackingConfiguration<T>
    {
        private readonly TrackingConfiguration inner;

        internal TrackingConfiguration(TrackingConfiguration inner)
        {
            this.inner = inner;
        }

        public TrackingConfiguration<T> Id(Func<T, string> idFunc, object @namespace = null, bool includeType = true)
        {
            inner.Id(o => idFunc((T)o), @namespace, includeType);
            return this;
        }

        public TrackingConfiguration<T> Property<TProperty>(Expression<Func<T, TProperty>> property)
        {
            inner.Property(GetName(property.Body), TrackingConfiguration.NoDefault);
            return this;
        }

        public TrackingConfiguration<T> Property<TProperty>(Expression<Func<T, TProperty>> property, TProperty defaultValue)
        {
            inner.Property(GetName(property.Body), defaultValue);
            return this;
        }

        public TrackingConfiguration<T> Properties(Expression<Func<T, object>> properties)
        {
            var body = properties.Body is UnaryExpression u ? u.Operand : properties.Body;
            if (body is NewExpression anonymous)
                foreach (var argument in anonymous.Arguments)
                    inner.Property(GetName(argument), TrackingConfiguration.NoDefault);
            else
                inner.Property(GetName(body), TrackingConfiguration.NoDefault);
            return this;
        }

        public TrackingConfiguration<T> PersistOn(string eventName)
        {
            inner.PersistOn(eventName);
            return this;
        }

        public TrackingConfiguration<T> StopTrackingOn(string eventName)
        {
            inner.StopTrackingOn(eventName);
            return this;
        }

        public TrackingConfiguration<T> CanPersist(Func<T, bool> canPersist)
        {
            inner.CanPersistFunc = o => canPersist((T)o);
            return this;
        }

        public TrackingConfiguration<T> WhenPersistingProperty(Action<T, PropertyOperationData> action)
        {
            inner.PersistingPropertyAction = (o, d) => action((T)o, d);
            return this;
        }

        public TrackingConfiguration<T> WhenApplyingProperty(Action<T, PropertyOperationData> action)
        {
            inner.ApplyingPropertyAction = (o, d) => action((T)o, d);
            return this;
        }

        public void Track(T target)
        {
            inner.Tracker.Track(target);
        }

        private static string GetName(Expression expression)
        {
            if (expression is UnaryExpression u)
                expression = u.Operand;
            if (expression is MemberExpression m && m.Member is PropertyInfo)
                return m.Member.Name;
            throw new ArgumentException($"'{expression}' is not a property access.");
        }
    }
}
