/*
 * Detects legacy data in a data store and migrates it into a workbook links repository, reporting
 * progress.
 */
using RalneRa.Apps.Contract;
using System.Threading.Tasks;

namespace RalneRa.Connectors.UI.VM;
public interface IMigrationService
{
	bool IsMigrationAvailable(IDataStore store, out string legacyDataDescription);
	Task MigrateAsync(IDataStore dataStore, IWorkbookLinksRepository linksStore, IProgressObserver progressObserver);
}
