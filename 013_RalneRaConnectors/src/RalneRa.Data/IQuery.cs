/*
 * Declares a query that fetches a table through its connection using credentials, formats the
 * local table from the remote result, and can navigate to its source. IQueryInfo's display strings
 * are excluded from JSON serialization.
 */
using Newtonsoft.Json;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using System.Threading.Tasks;

namespace RalneRa.Connectors;
public interface IQuery
{
	void FormatLocalTable(ILocalTabular localTabular, ITabular remoteTabular, bool isNew);
	Task<ITabular> GetDataAsync(IConnectionCredentials credentials, IProgressObserver progressObserver);
	bool CanNavigateToSource();

	bool RequiresCredentialsToNavigate { get; }
	Task NavigateToAsync(IConnectionCredentials connectionCredentials, IProgressObserver progressObserver);


	string IdColumnName { get; }

	IQueryInfo Parameters { get; }
	IConnection Connection { get; }
}

public interface IQueryInfo
{
	[JsonIgnore]
	string DisplayString { get; }
	[JsonIgnore]
	string DisplayStringLong { get; }
}
