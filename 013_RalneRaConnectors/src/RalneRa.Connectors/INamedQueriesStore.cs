/*
 * Declares a store of queries keyed by table name, with single-entry get, set and remove, a
 * whole-dictionary save, and a change event.
 */
using RalneRa.Data;
using System;
using System.Collections.Generic;

namespace RalneRa.Connectors;

public interface INamedQueriesStore
{
	event EventHandler StoreChanged;
	IEnumerable<string> GetQueryNames();
	IQuery GetQuery(string tableName);
	bool TryGetQuery(string tableName, out IQuery query);
	void RemoveQuery(string tableName);
	void SetQuery(string tableName, IQuery query);
	void SaveAll(Dictionary<string, IQuery> data);
}
