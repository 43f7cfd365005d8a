/*
 * Holds one immutable filter condition made of a column number, a comparison value and one of six
 * operators; it only stores them and evaluates nothing.
 */
namespace RalneRa.Data
{
    public class FilterCriterion
    {
        public enum Operator
        {
            EqualTo,
            NotEqualTo,
            GreaterThan,
            GreaterThanOrEqualTo,
            LessThan,
            LessThanOrEqualTo
        }

        public int Column { get; }
        public object Value { get; }
        public Operator Operation { get; }

        public FilterCriterion(int column, object value, Operator operation)
        {
            Column = column;
            Value = value;
            Operation = operation;
        }
    }
}
