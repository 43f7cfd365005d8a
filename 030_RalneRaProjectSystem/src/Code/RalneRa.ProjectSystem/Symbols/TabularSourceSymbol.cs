/*
 * Resolves a table-like name in a SQL query against the catalog and offers completion entries for
 * that position. The constructor tries tables, views, visible CTEs and visible dynamic tables in
 * that order, then table-valued functions if enabled. The first match sets Tabular and the symbol
 * type. GetAutocompleteAlternatives lists candidates from every source. Each entry gets a
 * generated alias appended once EnableAliasCompletion has been called.
 */
using RalneRa.Engines;
using RalneRa.ProjectSystem.Scopes;
using RalneRa.ProjectSystem.Symbols.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneRa.ProjectSystem.Symbols
{
	public class TabularSourceSymbol : TabularSourceBaseSymbol
	{
		private readonly bool _inUpdate;
		private readonly string defaultSchema;
		private readonly bool _optional;
		private readonly IEnumerable<CatalogItemBase> _catalog;
		private readonly IEnumerable<ITabularInfo> _visibleCtes;
		private readonly IEnumerable<ITabularInfo> _visibleDynamicTables;
		private bool _shouldOfferAliasInAutocomplete;
		private string[] _takenNames = Array.Empty<string>();
		private readonly SymbolType _itemType;

		/// <summary>
		/// Call this before GetAutocompleteAlternatives, because function entries compute their
		/// alias part while the list is built. takenNames are later compared case-insensitively so
		/// that generated aliases avoid clashes.
		/// </summary>
		public void EnableAliasCompletion(string[] takenNames)
		{
			_shouldOfferAliasInAutocomplete = true;
			_takenNames = takenNames;
		}

		public TabularSourceSymbol(NameScope scope, int position, string name, string schemaName, string text,
			IEnumerable<CatalogItemBase> catalog, IEnumerable<ITabularInfo> visibleCtes,
			IEnumerable<ITabularInfo> visibleDynamicTables,
			bool optional, bool treatTVFsAsTables, bool inUpdate, string defaultSchema) : base(scope, position, name,
			text)
		{
			_inUpdate = inUpdate;
			this.defaultSchema = defaultSchema;
			_optional = optional;
			_catalog = catalog;
			// Copied to arrays so the constructor lookup and later completion both read the same
			// fixed set of items.
			_visibleCtes = visibleCtes.ToArray();
			_visibleDynamicTables = visibleDynamicTables.ToArray();

			Tabular = GetObjectByName(catalog.GetAllTables(), Name, schemaName);
			if (Tabular != null)
			{
				_itemType = SymbolType.Table;
				return;
			}

			Tabular = GetObjectByName(_catalog.GetViews(), Name, schemaName);
			if (Tabular != null)
			{
				_itemType = SymbolType.View;
				return;
			}

			Tabular = GetObjectByName(_visibleCtes, Name, schemaName);
			if (Tabular != null)
			{
				_itemType = SymbolType.CommonTableExpression;
				return;
			}

			Tabular = GetObjectByName(_visibleDynamicTables, Name, schemaName);
			if (Tabular != null)
			{
				_itemType = SymbolType.Table;
				return;
			}

			// When enabled, the type becomes TableValuedFunction even if this lookup also finds
			// nothing.
			if (treatTVFsAsTables)
			{
				Tabular = GetObjectByName(catalog.GetTableValuedFunctions(), Name, schemaName);
				_itemType = SymbolType.TableValuedFunction;
			}
		}

		public override ErrorInfo GetError()
		{
			// An optional source never reports an error, even when its name did not resolve.
			return _optional ? null : base.GetError();
		}

		private string ConstructAlias(string name)
		{
			// Takes each uppercase letter not preceded by another uppercase letter, and each
			// lowercase letter not preceded by any letter, then lowercases the result. For
			// example, "OrderDetails" gives "od", "order_items" gives "oi" and "ID" gives "i".
			var alias = Regex.Matches(name, @"((?<![A-Z])[A-Z])|((?<![A-Za-z])[a-z])").OfType<Match>()
				.Aggregate("", (s, m) => s + m.Value).ToLower();
			bool AliasTaken(string s) => _takenNames.Any(tn => string.Equals(s, tn, StringComparison.OrdinalIgnoreCase));

			if (!AliasTaken(alias)) return alias;

			// If "od" is taken, this tries "od2", "od3" and so on until a name is free.
			var i = 2;
			string newAlias;
			while (AliasTaken(newAlias = $"{alias}{i++}"))
			{
			}

			return newAlias;
		}

		private string GetAliasPart(string name)
		{
			return _shouldOfferAliasInAutocomplete ? " " + ConstructAlias(name) : "";
		}

		public override IEnumerable<ICompletionOption> GetAutocompleteAlternatives(IdentifierService identifierService)
		{
			var list = new List<Alternative>();

			// Tables and views are listed by FullName but insert the escaped qualified name, while
			// the alias comes from the bare Name.
			list.AddRange(_catalog.GetAllTables().Select(t => new Alternative(
				SymbolType.Table, StartIndex, t.FullName, Text,
				() => GetQuotedName(t, identifierService) + GetAliasPart(t.Name),
				description: t.Description)));

			list.AddRange(_catalog.GetViews().Select(v => new Alternative(
				SymbolType.View, StartIndex, v.FullName, Text,
				() => GetQuotedName(v, identifierService) + GetAliasPart(v.Name),
				description: v.Description)));

			list.AddRange(_catalog.GetTableValuedFunctions().Select(tf =>
			{
				var aliasPart = GetAliasPart(tf.Name);
				// In an update no parentheses are added. Otherwise, for functions with parameters,
				// the offset backs up over the alias and the closing parenthesis. For example,
				// with alias " fn" the offset is -1-3 = -4, which lands just after "(".
				return new Alternative(
					SymbolType.TableValuedFunction, StartIndex, tf.Name, Text,
					() => GetQuotedName(tf, identifierService) + (_inUpdate ? "" : "()") + aliasPart,
					(!_inUpdate && tf.Parameters.Count > 0) ? -1 - aliasPart.Length : 0,
					tf.Description);
			}));

			list.AddRange(_visibleCtes.Select(cte => new Alternative(SymbolType.CommonTableExpression, StartIndex,
				cte.Name, Text,
				() => identifierService.QuoteIdentifier(cte.Name) + GetAliasPart(cte.Name),
				description: SymbolType.CommonTableExpression.ToString())));

			list.AddRange(_visibleDynamicTables.Select(cte => new Alternative(SymbolType.Table, StartIndex,
				cte.Name, Text,
				() => identifierService.QuoteIdentifier(cte.Name) + GetAliasPart(cte.Name),
				description: SymbolType.Table.ToString())));

			return list.Cast<ICompletionOption>();
		}

		private string GetQuotedName(DbObjectInfo obj, IdentifierService identifierService)
		{
			return obj.GetEscapedQualifiedName(identifierService);
		}

		/// <summary>
		/// An exact case-insensitive schema and name match is preferred. Only if none exists does
		/// it fall back to each object's CheckName with the default schema.
		/// </summary>
		private ITabularInfo GetObjectByName(IEnumerable<ITabularInfo> objects, string name, string schemaName)
		{
			return
				objects.FirstOrDefault(
					o => string.Equals(o.Schema, schemaName, StringComparison.OrdinalIgnoreCase)
					     && string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase))
				?? objects.FirstOrDefault(o => o.CheckName(name, schemaName, defaultSchema));
		}

		public override SymbolType Type => _itemType;
	}
}
