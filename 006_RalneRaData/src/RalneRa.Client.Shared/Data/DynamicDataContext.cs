/*
 * Lets subclasses reshape tables by their names before the base context stores them.
 * InitializeAsync builds a fresh configuration and passes it to Configure, where subclasses
 * register one action per table name. WrapTable then maps each matching table and runs its action
 * on the mapped copy; other tables pass through unchanged. The base setup calls InitializeAsync
 * before creating tables, so every registration exists before any table is wrapped.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data
{
	public abstract class DynamicDataContext : DataContext
	{
		protected interface ITablesConfiguration
		{
			void ConfigureTable(string originalName, Action<TabularMapped> action);
		}

		private class TablesConfiguration : ITablesConfiguration
		{
			private readonly Dictionary<string, Action<TabularMapped>> tableConfigurators = new Dictionary<string, Action<TabularMapped>>();

			public ITabular Wrap(ITabular tabular)
			{
				// Matched on the table's current name. The last registration for a name wins,
				// because ConfigureTable overwrites the entry.
				if (tableConfigurators.TryGetValue(tabular.Name, out Action<TabularMapped> configurator))
				{
					TabularMapped mapped = tabular.Map();
					try
					{
						configurator(mapped);
					}
					catch (Exception ex)
					{
						// Names the failing table while keeping the original exception as the
						// inner one.
						throw new Exception("Failed to configure table " + tabular.Name + "!", ex);
					}
					return mapped;
				}
				return tabular;
			}

			public void ConfigureTable(string originalName, Action<TabularMapped> action)
			{
				tableConfigurators[originalName] = action;
			}
		}

		private static ILogger logger = LogManager.GetLogger("DynamicDataContext");

		private TablesConfiguration configuration;

		protected override Task InitializeAsync(CancellationToken cancellationToken)
		{
			configuration = new TablesConfiguration();
			Configure(configuration);
			return base.InitializeAsync(cancellationToken);
		}

		/// <summary>
		/// Relies on InitializeAsync having already set configuration.
		/// </summary>
		protected override ITabular WrapTable(ITabular t)
		{
			return configuration.Wrap(t);
		}

		protected virtual void Configure(ITablesConfiguration config)
		{
		}
	}
}
