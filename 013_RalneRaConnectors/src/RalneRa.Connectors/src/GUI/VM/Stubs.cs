/*
 * Migration service that reports no legacy data for any store and does not support migrating.
 */
namespace RalneRa.Connectors.UI.VM
{
	using RalneRa.Apps.Contract;
	using RalneRa.Data;
	using System;
	using System.Threading.Tasks;

	internal class NopMigrationService : IMigrationService
	{
		public bool IsMigrationAvailable(IDataStore store, out string legacyDataDescription)
		{
			legacyDataDescription = null;
			return false;
		}

		public Task MigrateAsync(IDataStore dataStore, IWorkbookLinksRepository linksStore, IProgressObserver progressObserver)
		{
			// Every call throws, which matches IsMigrationAvailable always returning false.
			throw new NotSupportedException();
		}
	}
}
