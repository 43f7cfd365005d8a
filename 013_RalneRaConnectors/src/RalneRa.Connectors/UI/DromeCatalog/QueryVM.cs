/*
 * Base view model for a selectable query; subclasses supply its name, suggested table name,
 * definition, validation, column-selection nodes and a deep copy.
 */
using System.Collections.Generic;
using Thingie.WPF;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.Connectors.UI
{
    public abstract class QueryVM : ChangeNotifierBase
    {
        public abstract string Name { get; }
        /// <summary>
        /// Row filtering is offered unless a subclass overrides this.
        /// </summary>
        public virtual bool CanFilterRows => true;
        public abstract string SuggestedLocalTableName { get; }
        public abstract IQueryDefinition Query { get; }

        public abstract void Validate();

        public abstract IEnumerable<NodeVM> ColumnSelectNodes { get; }

        public abstract QueryVM DeepClone();
    }
}
