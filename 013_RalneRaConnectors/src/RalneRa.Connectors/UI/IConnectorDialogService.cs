/*
 * Abstracts the connector's dialogs. Each takes a view model and returns the user's result as an
 * Option, a bool, a list of table names or an out value.
 */
using RalneRa.Connectors.UI.VM;
using RalneRa.Data;
using RalneRa.Tools;
using System.Collections.Generic;

namespace RalneRa.Connectors.UI;
internal interface IConnectorDialogService
{
	Option<Remote> ShowChooseRemoteDialog(ChooseRemoteVM vm);
	IEnumerable<string> ShowChooseTablesDialog(RootTablesSelectionNodeVM vm);
	Option<IConnection> ShowChooseConnectionDialog(ConnectDialogVM vm);
	Option<PullAsNewTableDialogResult> ShowEditQueryDialog(EditQueryVM vm);
	bool ShowManageBindingsDialog(ManageBindingsDialogViewModel syncService);
	bool ShowMergeDialog(string title,Diff.MergeData mergeData, out ITabular mergedData);
}
