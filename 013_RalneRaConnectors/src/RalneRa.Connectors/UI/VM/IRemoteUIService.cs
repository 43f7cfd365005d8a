/*
 * Per-remote UI service that names the remote's table concept and loads its query catalog. Its
 * edit and prompt methods return success and hand back credentials through an out parameter.
 */
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalneRa.Connectors.UI.VM;
public interface IRemoteUIService
{
	string TableConceptName { get; }
	Task<IEnumerable<QueryVM>> GetQueryCatalogAsync(IConnection connection, IConnectionCredentials connectionCredentials, IProgressObserver progressObserver);
	bool EditConnection(IConnection connection, out IConnectionCredentials credentials);
	bool PromptForCredentials(IConnection connection, out IConnectionCredentials credentials);
}
