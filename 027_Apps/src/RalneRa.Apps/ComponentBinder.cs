using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Apps
{
    /// <summary>
    /// Binds an instance of <see cref="IComponent"/> to <see cref="IDataContext"/>
    /// </summary>
    public sealed class ComponentBinder : IDisposable
    {
        IRalneRaLogger logger;

        private readonly IEventHandlerHook hook;
        private readonly EventAggregator eventAggregator;
        private readonly IDataContext context;
        RelationshipNavigator relationshipNavigator;

        // Bindings
        List<IBinding> bindings = new List<IBinding>();

        /// <summary>
        /// Create binder.
        /// </summary>
        /// <param name="context">IDataContext to operate on</param>
        /// <param name="hook">To switch between usual and progressive event handler calls.</param>
        /// <param name="logger">Logger</param>
        /// <param name="eventAggregator">Event aggregator to receive events from (not null if binding uses event handlers)</param>
        public ComponentBinder(IDataContext context, IEventHandlerHook hook, EventAggregator eventAggregator, IRalneRaLogger logger)
        {
            this.hook = hook;
            this.eventAggregator = eventAggregator;
            this.logger = logger;
            this.context = context;
            relationshipNavigator = new RelationshipNavigator(context);
        }

        string DetectTableName(PropertyInfo pi)
        {
            if (typeof(ITabular).IsAssignableFrom(pi.PropertyType)) return pi.Name;

            string collectionName = pi.PropertyType.Name;

            if (collectionName.EndsWith("Table")) 
                return collectionName.Substring(0, collectionName.Length - "Table".Length);

            throw new FormatException("Cannot figure out which table to bind to property " + pi.Name);
        }

        void ReferenceTable(IBindable target, string tableName, PropertyInfo property)
        {
            bindings.Add(new TableBinding(context, relationshipNavigator, tableName, target, property, logger));

        }

        void BindEventHandler(IBindable target, string eventName, MethodInfo method, bool autoTransaction)
        {
            bindings.Add(new EventBinding(context, eventAggregator, eventName, target, method, autoTransaction, hook, logger));
        }

        void BindCell(IBindable target, string cellRef, string path, BindingMode mode = BindingMode.TwoWay, bool autoTransaction = true)
        {
            bindings.Add(new VariableBinding(context, cellRef, target, path, mode, autoTransaction, logger));
        }

        void BindChoice(IBindable target, string cellRef, string propertyPath, string optionsProperty, 
            string column, BindingMode mode = BindingMode.TwoWay, bool autoTransaction = true)
        {
            bindings.Add(new ChoiceBinding(context, cellRef, target, propertyPath, optionsProperty, column, mode, autoTransaction, logger));
        }

        /// <summary>
        /// Detects attributes on an empty instance, to know what to bind to what
        /// </summary>
        /// <param name="target">Target for scanning attributes on.</param>
        void ScanAttributes(IBindable target)
        {
            var flags = BindingFlags.Public | BindingFlags.Instance;

            target.GetType().GetProperties(flags)
                .Select(pi => new { pi, att = pi.GetCustomAttribute<BindTableAttribute>() })
                .Where(pi => pi.att != null)
                .ForEach(x => ReferenceTable(target, x.att.TableName ?? DetectTableName(x.pi), x.pi));

            // Bind cells
            target.GetType().GetProperties(flags)
                .SelectMany(pi => pi.GetCustomAttributes<BindAttribute>().Select(att => new { pi, att }))
                .ForEach(x =>
                    BindCell(target,
                    x.att.CellRef ?? x.pi.Name,
                    x.pi.Name + (string.IsNullOrEmpty(x.att.PropertyPath)?"":"."+ x.att.PropertyPath),
                    x.att.Mode,
                    x.att.AutoTransaction
                    ));

            target.GetType().GetMethods(flags)
                .SelectMany(mi => mi.GetCustomAttributes<EventHandlerAttribute>().Select(att => new { mi, att }))
                .ForEach(x =>
                    BindEventHandler(target,
                    x.att.EventName,
                    x.mi,
                    x.att.AutoTransaction
                    ));


            target.GetType().GetProperties(flags)
                .Select(pi => new { pi, att = pi.GetCustomAttribute<BindChoiceAttribute>() })
                .Where(pi => pi.att != null)
                .ForEach(x =>
                    BindChoice(target,
                    cellRef: x.att.CellRef,
                    propertyPath: x.pi.Name,
                    optionsProperty: x.att.Table,
                    column: x.att.Column,
                    mode: x.att.Mode,
                    autoTransaction: x.att.AutoTransaction));
        }

        /// <summary>
        /// Registers <paramref name="target"/> to automatically receive changes to the bound <see cref="IDataContext"/>.
        /// Caution: <paramref name="target"/> must not have nested external references, otherwise the behavior is undefined.
        /// </summary>
        /// <remarks>
        /// It's recommended to call this method only once.
        /// </remarks>
        /// <param name="target">
        /// Target for any method call-backs (e.g., receiving event handlers).
        /// </param>
        public void Bind(IBindable target)
        {
            ScanAttributes(target);
        }

        /// <summary>
        /// Write all values into component
        /// </summary>
        public async Task InitializeDataAsync(CancellationToken cancellationToken)
        {
            if (bindings.Any())
                await context.EnsureInitializedAsync(cancellationToken);

            foreach (var b in bindings)
            {
                try
                {
                    await b.InitializeDataAsync(cancellationToken);
                    b.StartSync();
                }
                catch (Exception ex)
                {
                    logger.Error($"Failed to initialize binding {b}", ex);
                    throw;
                }

            }

        }

        /// <summary>
        /// Close context and release resources
        /// </summary>
        public void Dispose()
        {
            bindings.ForEach(b => b.StopSync());
            context.Dispose();
        }





    }

}
