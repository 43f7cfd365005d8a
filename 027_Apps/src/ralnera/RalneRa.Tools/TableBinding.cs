/*
 * Binds a named table from the data context to a component property. InitializeDataAsync loads the
 * table's schema and writes it to the property. After StartSync, schema changes that drop or add
 * the table write null or the new table. The property gets either the ITabular itself or a wrapper
 * built from it.
 */
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Reflection;

namespace RalneRa.Apps
{
    class TableBinding : IBinding
    {
        private readonly IDataContext dataContext;
        private readonly string tableName;
        private readonly IBindable target;
        private readonly PropertyInfo propertyInfo;
        private readonly IRalneRaLogger logger;
        /// <summary>
        /// Handed to wrapper types built in WriteToComponent.
        /// </summary>
        private RelationshipNavigator relationshipNavigator;
        private ITabular table;

        public TableBinding(IDataContext dataContext, RelationshipNavigator relationshipNavigator, string tableName, IBindable target, PropertyInfo propertyInfo, IRalneRaLogger logger)
        {
            this.dataContext = dataContext;
            this.relationshipNavigator = relationshipNavigator;
            this.tableName = tableName;
            this.target = target;
            this.propertyInfo = propertyInfo;
            this.logger = logger;
        }

        private void DataContext_SchemaChanged(object sender, SchemaChangedEventArgs e)
        {
            // A table that is deleted but not re-added in the same change clears the property.
            if (e.DeletedTables.Contains(tableName) && !e.AddedTables.Contains(tableName))
            {
                WriteToComponent(null);
            }
            // When a table is added, including a delete and re-add in one event, the property gets
            // the fresh instance from GetTable.
            if (e.AddedTables.Contains(tableName))
            {
                WriteToComponent(dataContext.GetTable(tableName));
            }
        }

        private void WriteToComponent(ITabular value)
        {
            try
            {
                table = value;
                // A property that can hold an ITabular receives the table directly.
                if (typeof(ITabular).IsAssignableFrom(propertyInfo.PropertyType))
                {
                    propertyInfo.SetValue(target, table);
                }
                else
                {
                    object val = null;
                    if (value != null)
                    {
                        // Other property types must have a constructor taking the table and the
                        // RelationshipNavigator. A null table leaves the property null without
                        // building anything.
                        val = Activator.CreateInstance(propertyInfo.PropertyType, new object[] { table, relationshipNavigator });
                    }
                    propertyInfo.SetValue(target, val);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a schema change cannot throw out of the
                // event handler.
                logger.Error($"Failed to write value {value} to component {this}", ex);
            }
        }

        public virtual async Task InitializeDataAsync(CancellationToken cancellationToken)
        {
            try
            {
                table = dataContext.GetTable(tableName);
                // Only the schema is loaded here, and the load stops if cancellationToken is
                // cancelled.
                await table.EnsureLoadedAsync(TabularLoadScope.Schema, new CancellationProgressObserver(cancellationToken));
                WriteToComponent(table);
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to bind table {tableName} to property '{propertyInfo.Name}' on component '{target}'", ex);
                // Unlike WriteToComponent's own errors, initialization failures are rethrown after
                // logging.
                throw;
            }

        }

        public void StopSync()
        {
            dataContext.SchemaChanged -= DataContext_SchemaChanged;
        }

        public void StartSync()
        {
            // Schema changes are ignored until StartSync attaches this handler.
            dataContext.SchemaChanged += DataContext_SchemaChanged;
        }
    }
}
