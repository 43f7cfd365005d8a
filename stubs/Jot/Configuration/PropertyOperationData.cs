// Stand-in for the Jot library (not served here): the property and value a Tracker is about to persist or apply; a hook may change the value.
namespace Jot.Configuration
{
    public class PropertyOperationData
    {
        public string Property { get; }
        public object Value { get; set; }

        internal PropertyOperationData(string property, object value)
        {
            Property = property;
            Value = value;
        }
    }
}
