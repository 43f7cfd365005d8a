/*
 * Declares the controller behind the connector commands. Can* queries pair with actions that pull
 * remote data into local tables or push local tables out. UpdateRequired notifies listeners, and
 * connections and links are added, chosen or edited through Option-returning methods.
 */
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalneRa.Connectors.UI.VM;
internal interface IConnectorController
{
	event EventHandler UpdateRequired;

	Option<IConnection> AddNewConnection();
	Option<IConnection> AddNewConnection(Remote remote);
	bool CanGotoSelectedRemoteTable();
	bool CanPullCurrentTableData();
	bool CanPullDataAsNewTable();
	bool CanPushCurrentTableData();
	bool CanPushTableAsNewData();
	Option<IConnection> ChooseConnection();
	Option<IConnection> ChooseConnection(IConnection selectedConnection);
	bool EditConnection(IConnection connection);
	Task<Option<IQuery>> EditLinkAsync(string localTableName, IQuery query);
	void GotoSelectedRemoteTable();
	bool HasLinks();
	Task<Option<IQuery>> NewLinkAsync(string localTableName);
	void PullDataAsNewTable();
	void PushTableAsNewData();
	void RefreshCurrentTableData();
	void RefreshMultipleLinkedTables();
	/// <summary>
	/// Refreshes the named tables asynchronously and reports progress to the observer.
	/// </summary>
	Task RefreshTablesAsync(IEnumerable<string> tablesToRefresh, IProgressObserver o);
	void SaveCurrentTableData();
	void SaveMultipleLinkedTables();
	/// <summary>
	/// The flag asks for the diff dialog to be skipped when saving produces no merge conflicts.
	/// </summary>
	Task SaveTablesAsync(IEnumerable<string> toSave, bool skipDiffDialogIfNoMergeConflicts, IProgressObserver o);
	void ShowManageUI();
}
