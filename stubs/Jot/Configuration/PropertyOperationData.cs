// Stand-in for the Jot library (not served here): the property and value a Tracker is about to persist.
namespace Jot.Configuration
{
    public class PropertyOperationData
    {
        public string Property { get; }
        public object Value { get; }

        internal PropertyOperationData(string property, object value)
        {
            Property = property;
            Value = value;
        }
    }
}
