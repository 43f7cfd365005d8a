/*
 * Singleton factory that turns arbitrary values into ITabular sources. From(object) inspects the
 * source: an existing tabular is returned or renamed, null becomes an empty set, a lone dictionary
 * or non-enumerable value becomes a single row, and other non-string enumerables become the rows.
 * Row values of a simple type are wrapped as anonymous objects with one Value property. Dictionary
 * rows then go to TabularFromDicts and all others to TabularFromEnumerable; the remaining methods
 * construct specific tabular types directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.Data
{
	public class TabularBuilder
	{
		public static TabularBuilder Instance { get; } = new TabularBuilder();
		private TabularBuilder() {}

		public ITabular From(object source, string name = null)
		{
			// Because of this default, an ITabular passed without a name is mapped to the
			// generated name unless its own name already equals it.
			name ??= $"Value_{System.Guid.NewGuid():n}";

			// try to figure out the right overload

			if (source is ITabular ctable)
			{
				if (name != null && name != ctable.Name)
					return ctable.Map(name);
				return ctable;
			}

			IEnumerable values;
			Type valueType;

			if (source == null)
			{
				values = new object[0];
				valueType = typeof(object);
			}
			else if (source is IDictionary<string, object> dict)
			{
				values = new[] { dict };
				valueType = typeof(IDictionary<string, object>);
			}
			else if (source is IEnumerable ienum && !(source is string))
			{
				values = ienum;
				valueType = ienum.GetType().GetEnumerableItemType();
				// When the declared item type is missing or object, as for an ArrayList, the first
				// non-null element's runtime type is used; an empty or all-null sequence stays
				// object.
				if (valueType == null || valueType == typeof(object))
					valueType = ienum.Cast<object>().FirstOptional(r => r != null)
						.Map(x => x.GetType()).Reduce(typeof(object));
			}
			else
			{
				values = new[] { source };
				valueType = source.GetType();
			}

			if (valueType.IsSimpleType())
			{
				// For example, [1, 2] becomes rows {Value = 1} and {Value = 2}, and the anonymous
				// type is then read back as the List's generic argument.
				var converted = values.Cast<object>().Select(x => new { Value = x }).ToList();
				values = converted;
				valueType = converted.GetType().GetGenericArguments()[0];
			}

			// IsAssignableFrom also routes concrete item types such as Dictionary<string, object>
			// to the dictionary-based tabular.
			if (typeof(IDictionary<string, object>).IsAssignableFrom(valueType))
			{
				return new TabularFromDicts(name, values.Cast<IDictionary<string, object>>());
			}
			else
				return FromIEnumerableUnknown(values, name, valueType);
		}

		public TabularFromDataTable FromDataTable(DataTable dt)
		{
			return new TabularFromDataTable(dt);
		}

		public TabularDbReader From(DbDataReader reader, string name = null)
		{
			var tt = new TabularDbReader(reader);
			if (name != null)
				tt.SetName(name);
			return tt;
		}

		public TabularFromDicts FromIEnumerable(
			IEnumerable<IDictionary<string, object>> source,
			string name)
		{
			return new TabularFromDicts(name, source);
		}
		public TabularFromEnumerable<T> FromIEnumerable<T>(IEnumerable<T> source, string name)
		{
			return new TabularFromEnumerable<T>(name, source);
		}

		public TabularFromEnumerable FromIEnumerableUnknown(IEnumerable source, string name)
		{
			// The item type comes from the first non-null element, falling back to object for an
			// empty or all-null source.
			return FromIEnumerableUnknown(source, name, source.OfType<object>().FirstOrDefault()?.GetType() ?? typeof(object));
		}
		public TabularFromEnumerable FromIEnumerableUnknown(IEnumerable source, string name, Type itemType)
		{
			return new TabularFromEnumerable(name, source, itemType);
		}		
		public TabularFromArrayStorage From2dArray(object[,] data, string name)
		{
			return new TabularFrom2DArray(name, data);
		}		
		public TabularFromArrayStorage From2dArray(object[,] data, Dictionary<string, Type> columnNamesAndTypes, string name)
		{
			return new TabularFrom2DArray(name, data, columnNamesAndTypes);
		}		
		public TabularFromArrayStorage From2dArray(object[,] data, IEnumerable<string> columnNames, string name = null)
		{
			return new TabularFrom2DArray(name ?? $"Arr2D_{Guid.NewGuid():n}", data, columnNames);
		}
	}
}
