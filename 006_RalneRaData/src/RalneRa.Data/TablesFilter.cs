/*
 * Decides which table names an expression admits. "*" admits every name. Any other expression is a
 * comma-separated list of names that are trimmed and then matched exactly. Equality and hashing
 * depend only on the expression text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.Data
{
    public class TablesFilter
    {
        public string Expression { get; }
        private Func<string, bool> filter;

        public TablesFilter(string expression)
        {
            this.Expression = expression;
            // Only the exact text "*" is the wildcard. " * " goes through the list path and admits
            // a table literally named "*".
            if (expression == "*")
            {
                filter = t => true;
                return;
            }
            
            // Example: " a, b,,c" gives a, b and c, because empty entries are dropped and spaces
            // around names are trimmed. Matching uses List.Contains, so case must agree.
            var allowedTables = new List<string>(expression.Split(new[] {"," }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Trim()));
            filter = allowedTables.Contains; 
        }

        public bool IsIncluded(string tableName)
        {
            return filter.Invoke(tableName);
        }

        public override string ToString()
        {
            return Expression;
        }

        public override bool Equals(object obj)
        {
            // Two filters count as equal when their hash codes match. Those codes come from
            // Expression alone, so "a,b" and "b,a" differ.
            return obj?.GetType() == typeof(TablesFilter) && obj.GetHashCode() == this.GetHashCode();
        }

        public override int GetHashCode()
        {
            return HashHelper.GetCompositeHashCode(typeof(TablesFilter), Expression);
        }

        public static readonly TablesFilter AllowAll = new TablesFilter("*");
    }
}
