/*
 * Declares a store of link data keyed by table name, read and saved as a whole dictionary, with
 * per-table access and a change event.
 */
using System;
using System.Collections.Generic;

namespace RalneRa.Connectors;

public interface IWorkbookLinksRepository
{
	event EventHandler StoreChanged;
	Dictionary<string, LinkData> GetAll();
	void SaveAll(Dictionary<string, LinkData> data);
	void RemoveQuery(string tableName);
	void SetQuery(string tableName, LinkData query);
	bool TryGetLink(string tableName, out LinkData query);
}
