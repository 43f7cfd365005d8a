/*
 * Keeps one named IDataContext variable in sync with a dotted property path on a component.
 * InitializeDataAsync fetches the variable, builds one BindingChainLink per path segment, and in
 * TwoWay mode copies the value into the component. StartSync must follow before component changes
 * reach the variable or schema changes are tracked, and StopSync turns both off.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Apps
{
    class VariableBinding : IBinding
    {
        private readonly IDataContext dataContext;
        private readonly string variableName;
        private readonly IBindable target;
        private readonly string propertyPath;
        private readonly BindingMode mode;
        private readonly bool autoTransaction;
        private readonly IRalneRaLogger logger;

        private IVariable variable;
        private BindingChainLink rootBindingLink;
        /// <summary>
        /// True while a value is written into the component, so the property changes that write
        /// raises are not sent back to the variable.
        /// </summary>
        private bool applying;
        private bool isSyncActive;

        public VariableBinding(IDataContext dataContext, string variableName, IBindable taget, string propertyPath, BindingMode mode, bool autoTransaction, IRalneRaLogger logger)
        {
            this.dataContext = dataContext;
            this.variableName = variableName;
            this.target = taget;
            this.propertyPath = propertyPath;
            this.mode = mode;
            this.autoTransaction = autoTransaction;
            this.logger = logger;
        }

        private void variable_Changed(object sender, SchemaChangedEventArgs args)
        {
            // Acts only when this variable is among the added or deleted ones. The returned task
            // is not awaited, so any failure is only logged inside WriteToComponentInternalAsync.
            if (args.AddedVariables.Contains(variableName) || args.DeletedVariables.Contains(variableName))
            {
                this.variable = dataContext.GetVariable(variableName);
                this.WriteToComponentInternalAsync(variable.Value);
            }

        }

        protected virtual void WriteToVariable(object value)
        {
            variable.Value = value;
        }

        protected virtual void WriteToComponent(Object value)
        {
            rootBindingLink.WriteToModel(value);
        }

        /// <summary>
        /// Called by the leaf link on every change of the bound property. It is ignored during an
        /// incoming write or while sync is off, and otherwise saves the variable right after
        /// setting it.
        /// </summary>
        private void WriteToVariableInternal(Object value)
        {
            if (applying || !isSyncActive)
                return;

            AsyncHelper.CaptureContext();

            logger.Trace($"Writing value {value} from component {target} to context {dataContext}");
            this.WriteToVariable(value);
            variable.Save();

        }

        /// <summary>
        /// Errors are logged, not rethrown, so InitializeDataAsync never fails from this step; the
        /// finally block clears applying even when the write throws.
        /// </summary>
        private async Task WriteToComponentInternalAsync(Object value, CancellationToken cancellationToken = default)
        {
            try
            {
                applying = true;
                logger.Trace($"Writing value {value} to component {target}");

                AsyncHelper.CaptureContext();

                ITransaction transaction = NonTransaction.Instance;
                if (autoTransaction) transaction = await dataContext.BeginTransactionAsync(cancellationToken);
                using (transaction)
                {
                    this.WriteToComponent(value);
                }

            }
            catch (Exception ex)
            {
                logger.Error($"Failed to write value { value } to component {this}", ex);
            }
            finally
            {
                applying = false;
            }

        }

        public virtual async Task InitializeDataAsync(CancellationToken cancellationToken)
        {
            try
            {

                this.variable = dataContext.GetVariable(variableName);
                // For example, "Order.Customer.Name" gives three segments, and "Order..Name" gives
                // two. No segments at all makes BindingChainLink throw, which is logged and
                // rethrown below.
                var items = propertyPath.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                this.rootBindingLink = new BindingChainLink(target, items, WriteToVariableInternal, logger);

                // Other modes leave the component unchanged here.
                if (mode == BindingMode.TwoWay)
                    await WriteToComponentInternalAsync(variable.Value, cancellationToken);

            }
            catch (Exception ex)
            {
                logger.Error($"Failed to bind variable {variableName} to path '{propertyPath}' on component '{target}'", ex);
                throw;
            }

        }

        public void StopSync()
        {
            this.isSyncActive = false;
            dataContext.SchemaChanged -= variable_Changed;
        }

        public void StartSync()
        {
            this.isSyncActive = true;
            dataContext.SchemaChanged += variable_Changed;
        }

    }

    /// <summary>
    /// Each link watches one property on its own target and, while segments remain, builds the next
    /// link on that property's current value. For [Order, Customer, Name] on a form, the links sit
    /// on form, form.Order and form.Order.Customer; only the last one reads or writes.
    /// </summary>
    class BindingChainLink
    {
        private readonly Object target;
        private readonly string property;
        private readonly System.Collections.Generic.IEnumerable<string> parts;
        private readonly Action<Object> writeToVariableAction;
        private readonly IRalneRaLogger logger;
        private BindingChainLink next;

        public BindingChainLink(Object target, System.Collections.Generic.IEnumerable<string> parts, Action<Object> writeToCellAction, IRalneRaLogger logger)
        {
            this.target = target;
            this.parts = parts;
            this.writeToVariableAction = writeToCellAction;
            this.logger = logger;
            this.property = parts.First();

            // Targets without INotifyPropertyChanged are not watched, so changes to their property
            // go unnoticed.
            if (target is INotifyPropertyChanged npc) npc.PropertyChanged += Target_PropertyChanged;

            AttachNextLink();

        }

        private void Target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == property)
            {
                // The chain is rebuilt before writing, so replacing Order re-attaches to the new
                // Order and sends its Customer.Name.
                AttachNextLink();
                WriteToCell();
            }
        }

        private void AttachNextLink()
        {
            // The old chain is discarded first so it stops listening to objects no longer on the
            // path.
            next?.Discard();
            next = (parts.Count() > 1) ? new BindingChainLink(GetTargetValue(), parts.Skip(1), writeToVariableAction, logger) : null;
        }

        private void WriteToCell()
        {
            if (next != null)
            {
                next.WriteToCell();
                return;
            }

            // If Customer becomes null, its link rebuilds the leaf on null, and Name is written as
            // null.
            if (target == null)
            {
                writeToVariableAction.Invoke(null);
                return;
            }

            try
            {
                object value = GetTargetValue();
                writeToVariableAction.Invoke(value);
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to read component value", ex);
            }

        }

        private object GetTargetValue()
        {
            if (target is IAccessPropertiesByName target_ba)
            {
                return target_ba[property];
            }

            return target.GetType().GetProperty(property).GetValue(target);
        }

        private void SetTargetValue(object value)
        {
            // Row values are converted to the column's BclType. Other targets are set only through
            // a writable property, and a null target is ignored.
            if (target is ITabularRow target_row)
            {
                Type t = target_row.GetColumn(property).DataType.BclType;
                target_row.Set(property, value.ToType(t));
            }
            else if (target != null)
            {
                var pi = target.GetType().GetProperty(property);
                if (pi.CanWrite) pi.SetValue(target, value.ToType(pi.PropertyType));

            }
        }

        public void WriteToModel(Object value)
        {
            if (next != null)
            {
                next.WriteToModel(value);
                return;
            }

            SetTargetValue(value);
        }

        private void Discard()
        {
            // Unsubscribes this link and, recursively, every link after it.
            if (target is INotifyPropertyChanged npc) npc.PropertyChanged -= Target_PropertyChanged;
            next?.Discard();
        }


    }

}
