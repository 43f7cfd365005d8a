/*
 * A cell binding whose component side is a row object chosen from a list of options. The variable
 * holds one column value of that row. Each direction converts between row and column value.
 */
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using System.Linq;

namespace RalneRa.Apps
{
    class ChoiceBinding : VariableBinding
    {
        readonly IBindable target;
        readonly string optionsProperty;
        readonly string column;

        public ChoiceBinding(IDataContext dataContext, string cellRef, IBindable target, string propertyPath, string optionsProperty, string column, BindingMode mode, bool autoTransaction, IRalneRaLogger logger) : base(dataContext, cellRef, target, propertyPath, mode, autoTransaction, logger)
        {
            this.target = target;
            this.optionsProperty = optionsProperty;
            this.column = column;
        }

        protected override void WriteToVariable(object value)
        {
            // A null row writes null. Otherwise the column value is written; for example, a row
            // whose Code column is 7 writes 7 to the variable.
            var val = ((IAccessPropertiesByName)value)?[column];
            base.WriteToVariable(val);
        }

        protected override void WriteToComponent(object value)
        {
            // The options list is read by reflection each time, through the property named in
            // optionsProperty.
            var options = (System.Collections.Generic.IEnumerable<IAccessPropertiesByName>)target.GetType().GetProperty(optionsProperty).GetValue(target);

            // If no option's column equals the value, the component gets null. SingleOrDefault
            // throws if more than one option matches.
            var val = options.SingleOrDefault(r => Equals(r[column], value));

            base.WriteToComponent(val);
        }

    }
}
