using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public static class ITabularExtensions
    {
        public static TabularMapped Map(this ITabular tabular, string name = null) => new TabularMapped(tabular, name);

        public static IEnumerable<ITabularRow> FindAll(this ITabular tabular, object value, string columnName) =>
            tabular.Query(new[] { new FilterCriterion(tabular.Columns.GetColumnNumber(columnName), value, FilterCriterion.Operator.EqualTo) });

        public static Option<ITabularRow> FindOptional(this ITabular tabular, object value, string columnName) =>
            tabular.FindAll(value, columnName).SingleOptional();

        public static ITabularRow Find(this ITabular tabular, object value, string columnName) =>
            tabular.FindOptional(value, columnName).Reduce(() => throw new ArgumentException($"No row with {columnName} '{value}' found in table {tabular.Name}!"));

        public static bool CalculatedValueMeetsCriteria(this ITabularColumn column, object value, IEnumerable<FilterCriterion> criteria)
        {
            var converter = new ConcreteTypeConverter(column.DataType.BclType);
            value = converter.ConvertValue(value);
            return criteria.All(c =>
            {
                int comparison = Comparer<object>.Default.Compare(value, converter.ConvertValue(c.Value));
                switch (c.Operation)
                {
                    case FilterCriterion.Operator.EqualTo: return comparison == 0;
                    case FilterCriterion.Operator.NotEqualTo: return comparison != 0;
                    case FilterCriterion.Operator.GreaterThan: return comparison > 0;
                    case FilterCriterion.Operator.GreaterThanOrEqualTo: return comparison >= 0;
                    case FilterCriterion.Operator.LessThan: return comparison < 0;
                    case FilterCriterion.Operator.LessThanOrEqualTo: return comparison <= 0;
                    default: throw new ArgumentException("Unsupported querying operation");
                }
            });
        }
    }
}
